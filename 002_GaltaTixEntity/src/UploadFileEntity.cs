/*
 * Defines one file a category asks for, with code, name, count limit, description, required flag,
 * sort order and IS_DEL flag.
 */
namespace GaltaTix.Entity
{
    public class UploadFileEntity : BaseEntity
    {
        public int UPLOAD_FILE_ID { get; set; }

        public int CATEGORY_ID { get; set; }

        public string FILE_CODE { get; set; }

        public string FILE_NAME { get; set; }

        /// <summary>
        /// 临界值，文件数量，如果为0不限制
        /// </summary>
        public int FILE_NUM { get; set; }

        public string FILE_DESC { get; set; }

        /// <summary>
        /// Independent of FILE_NUM; nothing here checks uploaded counts against either.
        /// </summary>
        public bool IS_REQUIRED { get; set; }

        public int SORT { get; set; }

        public bool IS_DEL { get; set; }
    }
}
