/*
 * SQLite-mapped bank row, keyed by BankID as its primary key.
 */
using SQLite;
using System;

namespace SellaLor.Models
{
    public class BankModel
    {
        [PrimaryKey]
        public Int64 BankID { get; set; }
        public string BankName { get; set; }
    }
}
