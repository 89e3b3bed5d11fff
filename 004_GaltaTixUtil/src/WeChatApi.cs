/*
 * Sends a WeChat template message in two requests over one client. First it trades the configured
 * app id and secret for an access_token. Then it posts the message JSON together with that token.
 * The template id comes from the config key WeChatTemplateId followed by MSG_TYPE, so a MSG_TYPE
 * of 1 reads WeChatTemplateId1.
 */
using System.Net;
using System.Text;
using GaltaTix.Entity;
using MiveNex.Util;
using Newtonsoft.Json.Linq;

namespace GaltaTix.Util
{
    /// <summary>
    /// 微信公众号接口:发送模板消息。接口地址与公众号凭据在配置中(WeChatApiUrl、WeChatAppId、WeChatAppSecret),
    /// 每种消息类型的模板ID为 WeChatTemplateId加MSG_TYPE。
    /// </summary>
    public class WeChatApi
    {
        /// <summary>
        /// 取access_token后发送模板消息,返回微信接口的应答
        /// </summary>
        public static string SendWeChatMsg(WeChatMsgEntity msg)
        {
            // TrimEnd lets the configured base URL end with or without a slash.
            string apiUrl = ConfigHelper.GetValue("WeChatApiUrl").TrimEnd('/');
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                string tokenUrl = string.Format("{0}/cgi-bin/token?grant_type=client_credential&appid={1}&secret={2}", apiUrl, ConfigHelper.GetValue("WeChatAppId"), ConfigHelper.GetValue("WeChatAppSecret"));
                // Reads access_token from the token reply. A new token is requested on every send.
                string accessToken = (string)JObject.Parse(client.DownloadString(tokenUrl))["access_token"];

                var body = new
                {
                    touser = msg.OPEN_ID,
                    template_id = ConfigHelper.GetValue("WeChatTemplateId" + msg.MSG_TYPE),
                    url = msg.LINK_URL,
                    data = new TemplateMsgEntity
                    {
                        first = new ParmDataItem(msg.FIRST),
                        keyword1 = new ParmDataItem(msg.KEYWORD1),
                        keyword2 = new ParmDataItem(msg.KEYWORD2),
                        keyword3 = new ParmDataItem(msg.KEYWORD3),
                        remark = new ParmDataItem(msg.REMARK)
                    }
                };
                // The header is set after the token GET, so the JSON content type applies to the
                // POST.
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // The raw reply text is returned without being parsed.
                return client.UploadString(apiUrl + "/cgi-bin/message/template/send?access_token=" + accessToken, body.ToJson());
            }
        }
    }
}
