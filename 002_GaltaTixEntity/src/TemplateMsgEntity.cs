/*
 * Shapes a message with a first line, three keywords and a remark, each a value and color pair.
 */
namespace GaltaTix.Entity
{
    public class TemplateMsgEntity
    {
        public ParmDataItem first { get; set; }

        public ParmDataItem keyword1 { get; set; }

        public ParmDataItem keyword2 { get; set; }

        public ParmDataItem keyword3 { get; set; }
        
        public ParmDataItem remark { get; set; }
    }

    public class ParmDataItem
    {
        /// <summary>
        /// Color defaults when omitted: new ParmDataItem("done") gives value "done" and color
        /// "#000000".
        /// </summary>
        public ParmDataItem(string v, string c= "#000000")
        {
            this.value = v;
            this.color = c;
        }

        public string value { get; set; }

        public string color { get; set; }
    }
}
