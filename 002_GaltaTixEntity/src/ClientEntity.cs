/*
 * Carries a client summary; clientNo is typed object, so it accepts a number or string without
 * conversion.
 */
namespace GaltaTix.Entity
{
    public class ClientEntity
    {
        public object clientNo { get; set; }

        public string clientName { get; set; }

        public string address { get; set; }

        public decimal prepayBalance { get; set; }

        public string fareTypeCode { get; set; }

        public int companyId { get; set; }
    }
}
