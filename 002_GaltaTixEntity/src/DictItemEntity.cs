/*
 * Defines a dictionary item with description, names for two parameters, a default value and hidden
 * flag; DisplayName attributes supply labels that component-model tools read.
 */
using System.ComponentModel;

namespace GaltaTix.Entity
{
    public class DictItemEntity : BaseEntity
    {
        [DisplayName("字典项")]
        public string DICT_ITEM { get; set; }

        [DisplayName("字典项描述")]
        public string DICT_ITEM_DESC { get; set; }

        [DisplayName("参数1名称")]
        public string DICT_PARA1_NAME { get; set; }

        [DisplayName("参数2名称")]
        public string DICT_PARA2_NAME { get; set; }

        [DisplayName("缺省字典值")]
        public string DICT_DEF_VALUE { get; set; }

        [DisplayName("隐藏标志")]
        public bool IS_HIDDEN { get; set; }

        /// <summary>
        /// The one property here without a DisplayName label.
        /// </summary>
        public int SYSTEM_ID { get; set; }
    }
}
