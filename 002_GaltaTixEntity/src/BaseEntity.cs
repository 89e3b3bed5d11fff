/*
 * Supplies overridable no-op create, modify and remove hooks for entity classes.
 */
namespace GaltaTix.Entity
{
    public class BaseEntity
    {
        public virtual void Create() { }

        public virtual void CreateApp() { }

        public virtual void Modify(string keyValue) { }

        public virtual void Remove(string keyValue) { }
    }
}
