/*
 * Holds one option as a Name and VALUE string pair.
 */
namespace GaltaTix.Entity
{
    public class FileldOptionEntity : BaseEntity
    {
        public string Name { get; set; }

        public string VALUE { get; set; }
    }
}
