/*
 * Serves the operator login page and handles an AJAX logout that ends the single sign-on ticket,
 * clears the current operator and auto-login cookie, then discards the session.
 */
using System;
using System.Web;
using System.Web.Mvc;
using MiveNex.Util;
using MiveNex.Util.WebControl;
using MiveNex.Util.Offices;
using GaltaTix.IService;
using GaltaTix.WebCode;
using MiveNex.Util.Log;
using GaltaTix.WebMvc.Controllers;

namespace GaltaTix.WebMvc.Controllers
{
    /// <summary>
    /// 登录控制器类
    /// </summary>
    [HandlerLogin(LoginMode.Operator)]
    public class LoginController : MyControllerBase
    {
        //
        // GET: /Login/

        /// <summary>
        /// 登录页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 退出系统
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [AjaxOnly]
        public ActionResult OutLogin()
        {
            //SSO退出登陆
            string strTicket = WebHelper.GetCookie("elrelin_ticket_key");
            // The ticket is read from its cookie before that cookie is removed, so the clear URL
            // can carry it along with the current request URL.
            var sTicketRemoveCookie = BuildSsoUrl.ClearTicketURL(Request.Url.AbsoluteUri, strTicket);
            // The response of this GET is ignored.
            HttpMethods.HttpGet(sTicketRemoveCookie);
            WebHelper.RemoveCookie("elrelin_ticket_key");

            OperatorProvider.Provider.EmptyCurrent();
            WebHelper.RemoveCookie("upwis_autologin");
            Session.Abandon();
            // Abandon only ends the session after the request, so Clear also empties its items
            // now.
            Session.Clear();
            // JSON success result for the AJAX caller.
            return Content(new AjaxResult { type = ResultType.success, message = "退出系统" }.ToJson());
        }
    }
}
