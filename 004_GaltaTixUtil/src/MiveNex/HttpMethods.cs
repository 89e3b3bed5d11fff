/*
 * Fetches a URL with GET and returns the body as text.
 */
using System.Net;
using System.Text;

namespace MiveNex.Util
{
    /// <summary>
    /// HTTP请求
    /// </summary>
    public static class HttpMethods
    {
        /// <summary>
        /// GET请求,返回响应内容(默认UTF-8)
        /// </summary>
        public static string HttpGet(string url, Encoding encoding = null)
        {
            // A null encoding falls back to UTF-8. Each call uses its own WebClient and disposes
            // it afterwards, and HTTP errors surface as WebException.
            using (var client = new WebClient { Encoding = encoding ?? Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }
    }
}
