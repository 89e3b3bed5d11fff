/*
 * Builds the single sign-on server's URLs from the SsoUrl setting: login, ticket check, ticket
 * fetch and ticket clear. Each URL passes the caller's return address as an escaped service
 * parameter, so the sign-on server can send the browser back.
 */
using System;
using MiveNex.Util;

namespace GaltaTix.WebCode
{
    /// <summary>
    /// 单点登录服务的地址(配置项 SsoUrl)
    /// </summary>
    public static class BuildSsoUrl
    {
        private static string SsoUrl
        {
            // The setting is read on every call and stripped of a trailing slash, so it works with
            // or without one.
            get { return ConfigHelper.GetValue("SsoUrl").TrimEnd('/'); }
        }

        /// <summary>
        /// 登录页,登录后带着票据回到service
        /// </summary>
        public static string LoginUrl(string service, string action)
        {
            // action selects the login page on the sign-on server. service is escaped so that its
            // own query string stays intact.
            return string.Format("{0}/Login/{1}?service={2}", SsoUrl, action, Uri.EscapeDataString(service));
        }

        /// <summary>
        /// 验证票据,返回AjaxResult,data为登录职员
        /// </summary>
        public static string CheckTicketURL(string service, string ticket)
        {
            return string.Format("{0}/Ticket/Check?ticket={1}&service={2}", SsoUrl, Uri.EscapeDataString(ticket), Uri.EscapeDataString(service));
        }

        /// <summary>
        /// 取已登录的票据,回到service时带上ticket(未登录为none)
        /// </summary>
        public static string GetTicketURL(string service)
        {
            return string.Format("{0}/Ticket/Get?service={1}", SsoUrl, Uri.EscapeDataString(service));
        }

        /// <summary>
        /// 注销票据
        /// </summary>
        public static string ClearTicketURL(string service, string ticket)
        {
            // A null ticket is sent as an empty value, because Uri.EscapeDataString would throw on
            // null.
            return string.Format("{0}/Ticket/Clear?ticket={1}&service={2}", SsoUrl, Uri.EscapeDataString(ticket ?? ""), Uri.EscapeDataString(service));
        }
    }
}
