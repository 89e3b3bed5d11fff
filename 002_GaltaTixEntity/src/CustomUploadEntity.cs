/*
 * Describes one uploaded file with its stored name, tag, creation time and staff, keyed by
 * TASK_ID, BATCH_ID and UPLOAD_FILE_ID, which match fields on CustomApplyEntity and
 * UploadFileEntity.
 */
using System;

namespace GaltaTix.Entity
{
    /// <summary>
    /// 资料上传
    /// </summary>
    public class CustomUploadEntity : BaseEntity
    {
        public int UPLOAD_ID { get; set; }

        public Guid TASK_ID { get; set; }

        public int UPLOAD_FILE_ID { get; set; }

        public string BATCH_ID { get; set; }

        public string FILE_NAME { get; set; }

        public string UPLOAD_FILE { get; set; }

        /// <summary>
        /// 清单资料用
        /// </summary>
        public string FILE_TAG { get; set; }

        public DateTime CREATE_TIME { get; set; }

        public int CREATE_STAFF_ID { get; set; }

        public string FILE_TAG_NAME { get; set; }
    }
}
