/*
 * Carries an error code and message with the task code and category name involved.
 */
namespace GaltaTix.Entity
{
    public class ErrorResultEntity
    {
        public string errCode { get; set; }

        public string errMsg { get; set; }

        public string taskCode { get; set; }

        public string categoryName { get; set; }
    }
}
