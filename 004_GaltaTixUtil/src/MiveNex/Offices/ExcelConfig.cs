using System.Collections.Generic;

namespace MiveNex.Util.Offices
{
    /// <summary>
    /// 导出Excel的设置
    /// </summary>
    public class ExcelConfig
    {
        /// <summary>
        /// 下载的文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 标题(第一行,横跨所有列)
        /// </summary>
        public string Title { get; set; }

        public string TitleFont { get; set; }

        public short TitlePoint { get; set; }

        /// <summary>
        /// 列头字号
        /// </summary>
        public short HeadPoint { get; set; }

        /// <summary>
        /// 是否按内容调整全部列宽
        /// </summary>
        public bool IsAllSizeColumn { get; set; }

        /// <summary>
        /// 导出的列,依次排列
        /// </summary>
        public List<ColumnEntity> ColumnEntity { get; set; }
    }

    /// <summary>
    /// 导出的一列:DataTable中的列名与Excel中的列头
    /// </summary>
    public class ColumnEntity
    {
        public string Column { get; set; }

        public string ExcelColumn { get; set; }
    }
}
