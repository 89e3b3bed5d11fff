/*
 * Defines one value under a dictionary item, linked by the DICT_ITEM string also found on
 * DictItemEntity, with two parameters, a sequence number and hidden flag.
 */
using System.ComponentModel;

namespace GaltaTix.Entity
{
    public class DictValueEntity : BaseEntity
    {
        [DisplayName("字典项ID")]
        public int DICT_VALUE_ID { get; set; }

        [DisplayName("字典项")]
        public string DICT_ITEM { get; set; }

        [DisplayName("字典值")]
        public string DICT_VALUE { get; set; }

        [DisplayName("字典值描述")]
        public string DICT_VALUE_DESC { get; set; }

        [DisplayName("参数1")]
        public string DICT_PARA1 { get; set; }

        [DisplayName("参数2")]
        public string DICT_PARA2 { get; set; }

        /// <summary>
        /// A plain int; ordering values by it is left to callers.
        /// </summary>
        [DisplayName("字典值顺序号")]
        public int DICT_VALUE_SEQ { get; set; }

        [DisplayName("隐藏标志")]
        public bool IS_HIDDEN { get; set; }
    }
}
