/*
 * Carries the signed-in staff member's id, code, name and super flag.
 */
namespace GaltaTix.WebCode
{
    /// <summary>
    /// 当前登录的职员,由单点登录的票据验证返回
    /// </summary>
    public class Operator
    {
        /// <summary>
        /// 职员ID(S_STAFF.STAFF_ID)
        /// </summary>
        public string UserId { get; set; }

        public string UserCode { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// When this is true, SystemInfo.CurrentUserHasPriv grants every privilege.
        /// </summary>
        public bool IsSuper { get; set; }
    }
}
