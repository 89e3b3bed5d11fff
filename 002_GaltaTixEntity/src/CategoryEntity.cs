/*
 * Describes a service category that forms a tree through PCATEGORY_ID and CategoryChildList, with
 * display flags for app, web and client, and bundles the category's notes, form fields and upload
 * definitions as child collections.
 */
using System.Collections.Generic;

namespace GaltaTix.Entity
{
    public class CategoryEntity : BaseEntity
    {
        public int CATEGORY_ID { get; set; }

        public string CATEGORY_NAME { get; set; }

        public int PCATEGORY_ID { get; set; }

        public bool IS_OUTSIDE { get; set; }

        public string TEMPLET_HTML { get; set; }

        public string HTML_CONTENT { get; set; }

        public string TARGET_URL { get; set; }

        public string ICON_URL { get; set; }

        public bool IS_APP_SHOW { get; set; }

        public bool IS_WEB_SHOW { get; set; }

        public string API_URL { get; set; }

        public int SORT { get; set; }

        public bool IS_DEL { get; set; }

        public bool IS_CLIENT_SHOW { get; set; }

        /// <summary>
        /// Children are the same type, so trees of any depth nest; CLASS_LAYER is a plain int, not
        /// computed from nesting.
        /// </summary>
        public IEnumerable<CategoryEntity> CategoryChildList { get; set; }

        public int CLASS_LAYER { get; set; }

        public IEnumerable<NoteDocEntity> NoteDocList { get; set; }

        public IEnumerable<FormFileldEntity> FormFileldList { get; set; }

        public IEnumerable<UploadFileEntity> UploadFileList { get; set; }
    }
}
