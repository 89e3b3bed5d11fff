/*
 * Links STAFF_ID to CATEGORY_ID; the type code is a string, unlike the int CATEGORY_ID.
 */
namespace GaltaTix.Entity
{
    public class StaffCategoryEntity : BaseEntity
    {
        public int STAFF_CATEGORY_ID { get; set; }

        /// <summary>
        /// 申请类型：1.抄表 2.报修
        /// </summary>
        public string STAFF_CATEGORY_TYPE { get; set; }

        public int STAFF_ID { get; set; }

        public int CATEGORY_ID { get; set; }
    }
}
