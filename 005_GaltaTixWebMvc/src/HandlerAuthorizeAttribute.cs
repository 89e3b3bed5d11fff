/*
 * Action filter that checks the current user's privilege before an action runs. Super users and
 * actions marked PermissionMode.Ignore pass straight through.
 */
using System;
using System.Web;
using System.Web.Mvc;
using GaltaTix.WebCode;
using MiveNex.Util;

namespace GaltaTix.WebMvc
{
    /// <summary>
    /// 类名：HandlerAuthorizeAttribute
    /// 内容：操作权限控制
    /// </summary>
    public class HandlerAuthorizeAttribute : ActionFilterAttribute
    {
        private PermissionMode _customMode;
        public HandlerAuthorizeAttribute(PermissionMode Mode = PermissionMode.Enforce)
        {
            _customMode = Mode;
        }
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (OperatorProvider.Provider.Current().IsSuper)
                return;
            if (_customMode == PermissionMode.Ignore)//忽略验证标识
                return;
            // Setting Result here stops the action from running; the user gets only a script that
            // shows an access-denied alert.
            if (!ActionAuthorize(filterContext))
            {
                ContentResult result = new ContentResult();
                result.Content = "<script type='text/javascript'>alert('很抱歉！您的权限不足，访问被拒绝！');</script>";
                filterContext.Result = result;
            }
        }
        /// <summary>
        /// 权限判断
        /// </summary>
        /// <param name="filterContext">过滤器上下文</param>
        /// <returns></returns>
        private bool ActionAuthorize(ActionExecutingContext filterContext)
        {
            // Access is granted when IndexOf finds CurrentPrivId in CurrentUserPrivIdList.
            return SystemInfo.CurrentUserPrivIdList.IndexOf(SystemInfo.CurrentPrivId) > -1;
        }
    }
}
