/*
 * Links a staff member to a menu entry, copying the parent menu ID, name and sort order.
 */
namespace GaltaTix.Entity
{
    public class StaffMenuEntity : BaseEntity
    {
        public int STAFF_MENU_ID { get; set; }

        public int STAFF_ID { get; set; }

        public int PMENU_ID { get; set; }

        public int MENU_ID { get; set; }

        public string MENU_NAME { get; set; }

        public int SORT { get; set; }
    }
}
