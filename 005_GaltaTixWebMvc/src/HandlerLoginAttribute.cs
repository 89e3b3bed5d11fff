/*
 * Login check for single sign-on, run before the actions of controllers that carry it. A request
 * passes untouched when the mode is Ignore, the session has not expired, or IsOnLine reports an
 * active login. Otherwise a ticket is taken from the request or a cookie and checked against the
 * SSO server, and on success the returned Operator is stored in the session. A missing or rejected
 * ticket redirects to the SSO login page, passing the current URL.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GaltaTix.WebCode;
using MiveNex.Util;
using MiveNex.Util.WebControl;

namespace GaltaTix.WebMvc
{
    /// <summary>
    /// 登录验证（局部变量重写）
    /// </summary>
    public class HandlerLoginAttribute : AuthorizeAttribute
    {
        private LoginMode _customMode;
        public HandlerLoginAttribute(LoginMode Mode)
        {
            _customMode = Mode;
        }
        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            if (_customMode == LoginMode.Ignore)//忽略验证标识
                return;
            if (OperatorProvider.Provider.IsOverdue() == false)//已登录
                return;
            if (OperatorProvider.Provider.IsOnLine() > 0)
                return;// 各系统跳转,会检测到当前前系统登录状态,就不做后续SSO登录检查及客户端本地session获取
            //获取ticket值， url，cookie
            string requestURL = filterContext.HttpContext.Request.Url.AbsoluteUri;
            string ticket = string.Empty;
            // Request["ticket"] searches the query string, form, cookies and server variables. A
            // fresh ticket is kept in an HttpOnly cookie with no expiry, so later requests can
            // reuse it once the URL no longer carries it.
            if (!string.IsNullOrEmpty(filterContext.HttpContext.Request["ticket"]))
            {
                ticket = filterContext.HttpContext.Request["ticket"];
                HttpCookie ticketCookie = new HttpCookie("elrelin_login_ticket", ticket);
                ticketCookie.HttpOnly = true;
                filterContext.HttpContext.Response.Cookies.Set(ticketCookie);
            }
            else if (filterContext.HttpContext.Request.Cookies["elrelin_login_ticket"] != null)
            {
                ticket = filterContext.HttpContext.Request.Cookies["elrelin_login_ticket"].Value;
            }
            string result;
            if (!string.IsNullOrEmpty(ticket))//登录处理， 表明刚登录
            {
                string checkUrl = BuildSsoUrl.CheckTicketURL(requestURL, ticket);
                // The check URL is fetched with a GET and its body parsed as AjaxResult; on
                // success, data holds the user as JSON.
                string result0 = HttpMethods.HttpGet(checkUrl, null);
                AjaxResult ret = result0.ToObject<AjaxResult>();
                if (ret.type == ResultType.success)
                {
                    Operator user = ret.data.ToString().ToObject<Operator>();
                    OperatorProvider.Provider.AddCurrent(user);//写入Session
                    WebHelper.WriteCookie("elrelin_ticket_key", ticket);//operatorProvider获取session时候使用
                    // Returning without setting Result lets the action run.
                    return;
                }
                else
                {
                    // A rejected ticket redirects to the SSO login URL built from the current URL
                    // and "Index".
                    result = BuildSsoUrl.LoginUrl(requestURL, "Index");
                    filterContext.Result = new RedirectResult(result);
                }

            }
            else
            {
                result = BuildSsoUrl.LoginUrl(requestURL, "Index");
                filterContext.Result = new RedirectResult(result);
            }

        }

        /// <summary>
        /// Alternative ticket check that returns true when the user is logged in. With no ticket it
        /// redirects to fetch one, with the value "none" it redirects to login, and otherwise it
        /// validates the ticket as OnAuthorization does.
        /// </summary>
        private bool CheckLoginSSO(AuthorizationContext filterContext)
        {
            string requestURL = filterContext.HttpContext.Request.Url.AbsoluteUri;
            string ticket = filterContext.HttpContext.Request["ticket"];
            if (ticket.IsEmpty())
            {
                string url1 = BuildSsoUrl.GetTicketURL(requestURL);
                filterContext.Result = new RedirectResult(url1);
                return false;
            }
            else if (ticket == "none")
            {
                string url1 = BuildSsoUrl.LoginUrl(requestURL, "Index");
                filterContext.Result = new RedirectResult(url1);
                return false;
            }
            else
            {
                //验证当前票
                string url1 = BuildSsoUrl.CheckTicketURL(requestURL, ticket);
                string result = HttpMethods.HttpGet(url1, null);
                AjaxResult ret = result.ToObject<AjaxResult>();
                if (ret.type == ResultType.success)
                {
                    Operator user = ret.data.ToString().ToObject<Operator>();
                    OperatorProvider.Provider.AddCurrent(user);
                    WebHelper.WriteCookie("elrelin_ticket_key", ticket);//operatorProvider获取session时候使用
                    return true;
                }
                else
                {
                    string url2 = BuildSsoUrl.LoginUrl(requestURL, "Index");
                    filterContext.Result = new RedirectResult(url2);
                    return false;
                }

            }
        }
    }
}
