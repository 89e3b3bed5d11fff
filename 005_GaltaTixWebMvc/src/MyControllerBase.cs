/*
 * Abstract base for the site's controllers. Its HandlerLogin(LoginMode.Enforce) attribute is
 * inherited, so the login check applies to derived controllers. It also supplies a lazily created
 * logger and helpers that return AjaxResult JSON as content.
 */
using MiveNex.Util.Log;
using MiveNex.Util.WebControl;
using System.Web;
using System.Web.Mvc;
using MiveNex.Util;
using GaltaTix.WebCode;

namespace GaltaTix.WebMvc
{
    /// <summary>
    /// 控制器基类
    /// </summary>
    [HandlerLogin(LoginMode.Enforce)]//需要登录验证
    public abstract class MyControllerBase : Controller
    {

        private Log _logger;
        public Log Logger
        {
            get
            {
                // Created on first use and named after the runtime type, so a CategoryController
                // gets a logger for its own full type name rather than this base class.
                return _logger ?? (_logger = LogFactory.GetLogger(this.GetType().ToString()));
            }
        }


        /// <summary>
        /// 返回原始JSON数据
        /// </summary>
        /// <param name="data">要转换json的数据</param>
        /// <returns></returns>
        protected virtual ActionResult ToJsonResult(object data)
        {
            return Content(data.ToJson());
        }

        /// <summary>
        /// 操作成功返回json
        /// </summary>
        /// <param name="message">消息</param>
        protected virtual ActionResult Success(string message)
        {

            // Success and Error build the same AjaxResult shape and differ only in type, so the
            // client tells outcomes apart by the type field.
            return Content(new AjaxResult { type = ResultType.success, message = message }.ToJson());
        }

        protected virtual ActionResult Success(string message, object data)
        {

            return Content(new AjaxResult { type = ResultType.success, message = message, data = data }.ToJson());
        }

        /// <summary>
        /// 操作出现异常返回json
        /// </summary>
        /// <param name="message">消息</param>
        protected virtual ActionResult Error(string message)
        {
            return Content(new AjaxResult { type = ResultType.error, message = message }.ToJson());
        }
    }
}
