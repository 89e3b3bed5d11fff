/*
 * Holds a node name and three MAIN_-prefixed string fields from a flow query.
 */
namespace GaltaTix.Entity
{
    public class QueryFlowEntity:BaseEntity
    {
        public string nodename { get; set; }
        public string MAIN_YHMC { get; set; }
        public string MAIN_ZBDZ { get; set; }
        public string MAIN_DWDZ { get; set; }
    }
}
