/*
 * Converts loosely typed values: objects to int, strings to Guid, an emptiness test, and reading a
 * data reader into a DataTable.
 */
using System;
using System.Data;

namespace MiveNex.Util
{
    /// <summary>
    /// 常用类型转换扩展方法
    /// </summary>
    public static partial class Extensions
    {
        /// <summary>
        /// 转换为整数,无法转换时返回0
        /// </summary>
        public static int ToInt(this object data)
        {
            int result;
            // Parses the value's ToString text, so 42 and "42" both give 42. Null, "4.5" and text
            // outside the int range all give 0.
            return data != null && int.TryParse(data.ToString(), out result) ? result : 0;
        }

        /// <summary>
        /// 转换为Guid,无法转换时返回Guid.Empty
        /// </summary>
        public static Guid ToGuid(this string str)
        {
            Guid result;
            // Null or malformed text gives Guid.Empty.
            return Guid.TryParse(str, out result) ? result : Guid.Empty;
        }

        /// <summary>
        /// 是否为null或空字符串
        /// </summary>
        public static bool IsEmpty(this object value)
        {
            // Tests the ToString text, so DBNull.Value, whose text is empty, also counts as empty.
            return value == null || string.IsNullOrEmpty(value.ToString());
        }

        /// <summary>
        /// IDataReader转换为DataTable,读完后关闭reader
        /// </summary>
        public static DataTable IDataReaderToDataTable(this IDataReader reader)
        {
            var dt = new DataTable();
            // Disposing the reader closes it even if Load throws.
            using (reader)
            {
                dt.Load(reader);
            }
            return dt;
        }
    }
}
