/*
 * Posts form data to a business-system URL and returns the reply text.
 */
using System.Net;
using System.Text;

namespace GaltaTix.Util
{
    /// <summary>
    /// 向业务系统接口(栏目的API_URL)提交数据
    /// </summary>
    public class OAuthProvider
    {
        /// <summary>
        /// A single shared instance, created once.
        /// </summary>
        public static OAuthProvider Instance { get; } = new OAuthProvider();

        /// <summary>
        /// 以表单方式POST data,返回接口的应答
        /// </summary>
        public string Post(string url, string data)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // data must already be form-encoded, such as a=1&b=2. It is sent as UTF-8.
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(url, data);
            }
        }
    }
}
