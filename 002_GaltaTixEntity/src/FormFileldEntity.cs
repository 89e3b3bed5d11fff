/*
 * Defines one form field belonging to a category through CATEGORY_ID, with title, name,
 * description, integer-coded type, rule and HTML element, a check tip, default value, required
 * flag, sort order and IS_DEL flag.
 */
namespace GaltaTix.Entity
{
    public class FormFileldEntity : BaseEntity
    {
        public int FORM_FIELD_ID { get; set; }

        public int CATEGORY_ID { get; set; }

        public string FIELD_TITLE { get; set; }

        public string FIELD_NAME { get; set; }

        public string FIELD_DESC { get; set; }

        public int FIELD_TYPE { get; set; }

        public int FIELD_RULE { get; set; }

        public int HTML_ELEMENT { get; set; }

        public string CHECK_TIP { get; set; }

        public string DEFAULT_VALUE { get; set; }

        public bool IS_REQUIRED { get; set; }

        public int SORT { get; set; }

        public bool IS_DEL { get; set; }
    }
}
