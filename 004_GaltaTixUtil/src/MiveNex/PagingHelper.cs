/*
 * Reads paging state from the current request's query string and renders a plain pager. The page
 * number and page size fall back to 1 and 10 when they are absent, non-numeric or below 1. The
 * pager links carry the caller's extra query text, so filters persist from page to page.
 */
using System.Net;
using System.Text;
using System.Web;

namespace MiveNex.Util
{
    /// <summary>
    /// 分页帮助类:页码与每页条数取自当前请求的查询字符串(page, pageSize)
    /// </summary>
    public static class PagingHelper
    {
        /// <summary>
        /// 当前页码,无请求或无值时为1
        /// </summary>
        public static int GetPageNumber()
        {
            int page = GetQueryValue("page");
            return page < 1 ? 1 : page;
        }

        /// <summary>
        /// 每页条数,无请求或无值时为10
        /// </summary>
        public static int GetPageSize()
        {
            int size = GetQueryValue("pageSize");
            return size < 1 ? 10 : size;
        }

        private static int GetQueryValue(string name)
        {
            // Outside a request there is no HttpContext, so 0 is returned and the callers'
            // fallbacks apply. A missing parameter is null, which ToInt turns into 0.
            return HttpContext.Current == null ? 0 : HttpContext.Current.Request.QueryString[name].ToInt();
        }

        /// <summary>
        /// 分页控件HTML,链接保留调用者给出的查询字符串(如"&amp;keyword=...")
        /// </summary>
        public static string GetPagerHtml(int total, int size, int index, string query)
        {
            // This is ceiling division: 25 rows at 10 per page gives (25+9)/10 = 3 pages. With 0
            // rows it gives 0 pages, so on page 1 the text reads 1/0 and no links appear.
            int pageCount = (total + size - 1) / size;
            var sb = new StringBuilder("<div class=\"pager\">");
            sb.AppendFormat("共{0}条 第{1}/{2}页", total, index, pageCount);
            // First and previous links appear only after page 1. Next and last links appear only
            // before the final page.
            if (index > 1)
            {
                AppendLink(sb, 1, size, query, "首页");
                AppendLink(sb, index - 1, size, query, "上一页");
            }
            if (index < pageCount)
            {
                AppendLink(sb, index + 1, size, query, "下一页");
                AppendLink(sb, pageCount, size, query, "末页");
            }
            return sb.Append("</div>").ToString();
        }

        private static void AppendLink(StringBuilder sb, int page, int size, string query, string text)
        {
            // query is HTML-encoded, so an & in it becomes &amp; inside the href. It is appended
            // right after pageSize, so it should begin with &.
            sb.AppendFormat(" <a href=\"?page={0}&amp;pageSize={1}{2}\">{3}</a>", page, size, WebUtility.HtmlEncode(query), text);
        }
    }
}
