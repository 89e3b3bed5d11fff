/*
 * Restricts a controller action to AJAX requests. MVC calls IsValidForRequest while it picks an
 * action, and a false answer removes this method from the candidates, so a plain browser request
 * finds no match unless Ignore is set.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.Mvc;

namespace GaltaTix.WebMvc
{
    /// <summary>
    /// 控制器方法特性: 该特性只能用于控制器方法,且只有ajax请求才允许访问
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxOnlyAttribute : ActionMethodSelectorAttribute
    {

        private bool _ignore;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="ignore">忽略非ajax请求吗?</param> 
        public AjaxOnlyAttribute(bool ignore = false)
        {
            Ignore = ignore;
        }

        /// <summary>
        /// 忽略非ajax请求吗?
        /// </summary> 
        public bool Ignore
        {
            get { return _ignore; }
            set { _ignore = value; }
        }

        /// <summary>
        /// 验证请求是否为ajax请求
        /// </summary>
        /// <param name="controllerContext">控制器上下文</param>
        /// <param name="methodInfo">方法的相关信息</param>
        /// <returns></returns>
        public override bool IsValidForRequest(ControllerContext controllerContext, MethodInfo methodInfo)
        {
            // With Ignore true every request qualifies. Otherwise IsAjaxRequest decides by looking
            // for the X-Requested-With: XMLHttpRequest marker that jQuery AJAX calls send.
            if (Ignore) return true;
            return controllerContext.RequestContext.HttpContext.Request.IsAjaxRequest();
        }
    }
}
