/*
 * Holds four invoice fields: KPRQ as DateTime, KHH as string, KPJE as decimal, and PDFURL.
 */
using System;

namespace GaltaTix.Entity
{
    public class InvoiceEntity : BaseEntity
    { 
        public DateTime KPRQ { get; set; }

        public string KHH { get; set; }

        public decimal KPJE { get; set; }

        public string PDFURL { get; set; }
       
    }
}
