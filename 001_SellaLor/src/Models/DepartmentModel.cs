/*
 * Plain data holder for a department's id, name and Boolean status.
 */
using System;

namespace SellaLor.Models
{
    public class DepartmentModel
    {
        public int DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public Boolean Status{ get; set; }
    }
}
