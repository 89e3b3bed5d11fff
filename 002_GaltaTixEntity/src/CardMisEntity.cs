/*
 * Holds one flat record combining a water client's identity and contact details, the organization
 * and reading staff assigned to it, the meter's attributes, a task level and card balances. It
 * inherits BaseEntity's hooks unchanged.
 */
namespace GaltaTix.Entity
{
    public class CardMisEntity : BaseEntity
    {
        public int CLIENT_NO { get; set; }

        public string CLIENT_NAME { get; set; }

        public string RELATION { get; set; }

        public string ADDRESS { get; set; }

        public string TEL { get; set; }

        public string MOBILE { get; set; }

        public string WATER_PROP { get; set; }

        public string CBOOK_NO { get; set; }

        /// <summary>
        /// ORGAN_ID and COPY_STAFF_ID are ints defaulting to 0, while their names are kept as
        /// separate strings.
        /// </summary>
        public int ORGAN_ID { get; set; }

        public string ORGAN_NAME { get; set; }

        public int COPY_STAFF_ID { get; set; }

        public string COPY_STAFF_NAME { get; set; }

        public string MIS_METER_NO { get; set; }

        public string METER_ADDER { get; set; }

        public string MIS_METER_MODEL { get; set; }

        public string MIS_MEASURE_LEVEL { get; set; }

        public string MIS_CALIBRE { get; set; }

        public string MIS_FACTORY_ID { get; set; }

        public string MIS_METER_TYPE { get; set; }

        //任务类型是按照写表/换表/维修申请
        public string TASK_LEVEL { get; set; }

        public int CARD_ID { get; set; }

        /// <summary>
        /// Three separate decimal balances are kept; nothing in this class relates or sums them.
        /// </summary>
        public decimal BALANCE { get; set; }

        public decimal FARE_BALANCE { get; set; }

        public decimal DELAY_BALANCE { get; set; }
    }
}
