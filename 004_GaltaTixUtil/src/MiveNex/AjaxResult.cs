/*
 * Shapes what an Ajax endpoint returns: a result type, a message and any attached data.
 */
namespace MiveNex.Util.WebControl
{
    /// <summary>
    /// Ajax请求的返回结果
    /// </summary>
    public class AjaxResult
    {
        public ResultType type { get; set; }

        public string message { get; set; }

        public object data { get; set; }
    }

    /// <summary>
    /// 结果类型(页面脚本以3判断错误)
    /// </summary>
    public enum ResultType
    {
        info,
        success,
        warning,
        /// <summary>
        /// error is the fourth member and so has the value 3, which page scripts test for.
        /// Reordering the members would change that value.
        /// </summary>
        error
    }
}
