/*
 * Reads and writes cookies on the current request and response.
 */
using System.Web;

namespace MiveNex.Util
{
    /// <summary>
    /// 当前请求的Cookie读写
    /// </summary>
    public static class WebHelper
    {
        public static void WriteCookie(string name, string value)
        {
            // HttpOnly keeps the cookie out of page scripts. Set replaces any cookie with the same
            // name already queued on this response.
            HttpContext.Current.Response.Cookies.Set(new HttpCookie(name, value) { HttpOnly = true });
        }

        public static string GetCookie(string name)
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies[name];
            // A missing cookie gives an empty string, not null.
            return cookie == null ? string.Empty : cookie.Value;
        }

        public static void RemoveCookie(string name)
        {
            // Removal sends an empty cookie dated one day back, which the browser then discards.
            HttpContext.Current.Response.Cookies.Set(new HttpCookie(name, string.Empty) { Expires = System.DateTime.Now.AddDays(-1) });
        }
    }
}
