/*
 * Holds a user code, address and arrearage, all as strings.
 */
namespace GaltaTix.Entity
{
    public class IndexCardMis
    {
        public string userCode { get; set; }

        public string address { get; set; }

        public string arrearage { get; set; }
    }
}
