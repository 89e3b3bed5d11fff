/*
 * Holds flat tree nodes linked by parentId and turns them into nested JSON, in which each node's
 * children appear under ChildNodes.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiveNex.Util.WebControl
{
    /// <summary>
    /// 树节点
    /// </summary>
    public class TreeEntity
    {
        public string id { get; set; }
        public string text { get; set; }
        public string value { get; set; }
        public string parentId { get; set; }
        public bool showcheck { get; set; }
        public bool isexpand { get; set; }
        public bool complete { get; set; }
        public bool hasChildren { get; set; }
    }

    public static class TreeJson
    {
        /// <summary>
        /// 从parentId起,把每个节点的子节点放入它的ChildNodes,转成JSON
        /// </summary>
        public static string TreeToJson(this List<TreeEntity> data, string parentId)
        {
            return Children(data, parentId).ToJson();
        }

        private static List<object> Children(List<TreeEntity> data, string parentId)
        {
            // Recurses once per node and scans the whole list at each level. With parentId "0",
            // the nodes whose parentId is "0" form the top level. The comparison is exact string
            // equality, so null matches only null. parentId links must not form a cycle, or the
            // recursion never ends. parentId itself is left out of the output.
            return data.Where(t => t.parentId == parentId)
                .Select(t => (object)new { t.id, t.text, t.value, t.showcheck, t.isexpand, t.complete, t.hasChildren, ChildNodes = Children(data, t.id) })
                .ToList();
        }
    }
}
