/*
 * Holds one customer notification with its ids, transaction number, title, message and the integer
 * notificationtype, notificationvalue and status codes, plus a display BackgroundColor and a
 * sequence No. It has no behavior, so the numeric codes mean whatever the reading code assigns.
 */
using System;

namespace SellaLor.Models
{
    public class CustomerNotificationModel
    {
        public long customer_notificationid { get; set; }
        public long customerid { get; set; }
        public DateTime createddate { get; set; }
        public DateTime modifieddate { get; set; }
        public long customer_loanid { get; set; }
        public string TransactionNo { get; set; }
        public string notificationtitle { get; set; }
        public string notificationmessage { get; set; }
        public int notificationtype { get; set; }
        public int notificationvalue { get; set; }
        public int status { get; set; }
        public string BackgroundColor { get; set; }
        public string ZALMENIXLoanID { get; set; }
        public string MFIID { get; set; }
        public int No { get; set; }
    }
}
