/*
 * Describes a menu entry in a tree linked through PMENU_ID, with execution URL, integer open mode,
 * icon, background color, sort order, permission ID and an IS_DEL flag, each labelled by
 * DisplayName.
 */
using System.ComponentModel;

namespace GaltaTix.Entity
{
    public class MenuEntity : BaseEntity
    {
        [DisplayName("菜单ID")]
        public int MENU_ID { get; set; }

        [DisplayName("父菜单ID")]
        public int PMENU_ID { get; set; }

        [DisplayName("菜单名称")]
        public string MENU_NAME { get; set; }

        [DisplayName("执行地址")]
        public string EXEC_URL { get; set; }

        [DisplayName("打开方式")]
        public int OPEN_MODE { get; set; }

        [DisplayName("菜单图标")]
        public string MENU_ICON { get; set; }

        [DisplayName("背景颜色")]
        public string BG_COLOR { get; set; }

        [DisplayName("排序")]
        public int SORT { get; set; }

        /// <summary>
        /// PRIV_ID is a string while the menu IDs are ints, so comparing them needs conversion.
        /// </summary>
        [DisplayName("权限ID")]
        public string PRIV_ID { get; set; }

        [DisplayName("是否隐藏")]
        public bool IS_DEL { get; set; }
    }
}
