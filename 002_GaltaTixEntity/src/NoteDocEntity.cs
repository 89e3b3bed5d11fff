/*
 * Holds one note attached to a category through CATEGORY_ID, with title, HTML content, a URL, sort
 * order and IS_DEL flag.
 */
namespace GaltaTix.Entity
{
    public class NoteDocEntity : BaseEntity
    {
        public int NOTE_DOC_ID { get; set; }

        public int CATEGORY_ID { get; set; }

        public string NOTE_TITLE { get; set; }

        public string NOTE_HTML { get; set; }

        public string NOTE_URL { get; set; }

        public int SORT { get; set; }

        public bool IS_DEL { get; set; }
    }
}
