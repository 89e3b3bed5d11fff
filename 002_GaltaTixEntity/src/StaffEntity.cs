/*
 * Describes a staff account with login number, name, password, organization and department,
 * contact numbers, status, region privileges, link ID, super flag, role IDs, avatar and notes,
 * mostly labelled by DisplayName.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace GaltaTix.Entity
{
    public class StaffEntity : BaseEntity
    {
        [DisplayName("员工ID")]
        public int STAFF_ID { get; set; }

        [DisplayName("登录工号")]
        public string STAFF_NO { get; set; }

        [DisplayName("姓名")]
        public string STAFF_NAME { get; set; }

        [DisplayName("密码")]
        public string PASSWORD { get; set; }

        /// <summary>
        /// Nullable, so staff without an organization or department hold null rather than 0.
        /// </summary>
        [DisplayName("营业所ID")]
        public int? ORGAN_ID { get; set; }

        [DisplayName("营业所ID")]
        public int? DEPT_ID { get; set; }

        [DisplayName("联系电话")]
        public string TEL { get; set; }

        [DisplayName("手机号码")]
        public string MOBILE { get; set; }

        [DisplayName("状态")]
        public byte STATUS { get; set; }

        [DisplayName("营业区域权限")]
        public string ORGAN_PRIVS { get; set; }

        [DisplayName("关联ID")]
        public int? LINK_ID { get; set; }

        [DisplayName("是否超级者")]
        public bool IS_SUPER { get; set; }

        /// <summary>
        /// Not initialized, so it stays null until assigned, and it carries no DisplayName.
        /// </summary>
        public List<int> ROLE_IDS { get; set; }

        [DisplayName("头像")]
        public string HEADER_IMAGE { get; set; }

        [DisplayName("备注")]
        public string STAFF_DESC { get; set; }

        public bool MODIFY_PWD { get; set; }

        /// <summary>
        /// Overrides the base no-op so calling Create sets STATUS to 0; other fields stay
        /// untouched.
        /// </summary>
        public override void Create()
        {
            STATUS = 0;
        }

        public int RElATION_ID { get; set; }
    }
}
