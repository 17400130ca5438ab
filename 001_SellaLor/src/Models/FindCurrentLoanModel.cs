/*
 * Response shape with status text, a numeric statusCode, a Boolean data flag, zalmenix_name, a
 * fractional remainDate, whole RejectedDays and a message.
 */
using System;

namespace SellaLor.Models
{
    public class FindCurrentLoanModel
    {
        public string status { get; set; }
        public Boolean data { get; set; }
        public int statusCode { get; set; }
        public string zalmenix_name { get; set; }
        public double remainDate { get; set; }
        public int RejectedDays { get; set; }
        public string message { get; set; }
    }
}
