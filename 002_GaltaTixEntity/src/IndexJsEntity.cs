/*
 * Shapes a titled list of icon and path items with a scroll position; isOutside is a string here,
 * unlike CategoryEntity's bool IS_OUTSIDE.
 */
using System.Collections.Generic;

namespace GaltaTix.Entity
{
    public class IndexJsEntity

    {
        public string title { get; set; }

        public int scrollTop { get; set; }

        public List<IndexJsItems> items { get; set; }
    }

    public class IndexJsItems
    {
        public string icon { get; set; }

        public string prop { get; set; }

        public string path { get; set; }

        public string iconPath { get; set; }

        public string isOutside { get; set; }
    }
}
