/*
 * Holds one notice's reason, time, area and description, plus creation time and a sent flag;
 * CUTOFF_TIME is free text.
 */
using System;

namespace GaltaTix.Entity
{
    public class CutOffWaterEntity
    {
        public int CUTOFF_ID { get; set; }

        public string CUTOFF_REASON { get; set; }

        public string CUTOFF_TIME { get; set; }

        public string CUTOFF_AREA { get; set; }

        public string CUTOFF_DESC { get; set; }

        public DateTime CREATE_TIME { get; set; }

        public bool IS_SEND { get; set; }
    }
}
