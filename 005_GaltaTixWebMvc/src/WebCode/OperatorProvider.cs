/*
 * Keeps the signed-in staff member in session state under one key. The value therefore lasts only
 * as long as the browser's session.
 */
using System.Web;

namespace GaltaTix.WebCode
{
    /// <summary>
    /// 当前登录职员,保存在Session中
    /// </summary>
    public class OperatorProvider
    {
        /// <summary>
        /// The same key is used by add, read and remove.
        /// </summary>
        private const string SessionKey = "galtatix_operator";

        public static OperatorProvider Provider { get; } = new OperatorProvider();

        public Operator Current()
        {
            // The as-cast gives null when nothing is stored or when something of another type is
            // stored. The call needs session state, so it works only inside a request that has a
            // session.
            return HttpContext.Current.Session[SessionKey] as Operator;
        }

        public void AddCurrent(Operator user)
        {
            HttpContext.Current.Session[SessionKey] = user;
        }

        public void EmptyCurrent()
        {
            HttpContext.Current.Session.Remove(SessionKey);
        }

        /// <summary>
        /// Session中没有登录职员时为true
        /// </summary>
        public bool IsOverdue()
        {
            return Current() == null;
        }

        /// <summary>
        /// 本系统Session中在线的登录职员数(0或1)
        /// </summary>
        public int IsOnLine()
        {
            // Counts only this session, so the result is 1 when signed in and 0 otherwise.
            return Current() == null ? 0 : 1;
        }
    }
}
