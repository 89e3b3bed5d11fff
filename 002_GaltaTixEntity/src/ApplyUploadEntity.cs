/*
 * Declares a member-less class in the shared entity namespace.
 */
namespace GaltaTix.Entity
{
    public class ApplyUploadEntity
    {
    }
}
