/*
 * Declares operations on a category's form fields: CRUD, a paged search by category ids, title and
 * name, a name-clash check, copying one category's fields to another, and the options a field may
 * be bound to.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 栏目表单字段数据操作接口
    /// </summary>
    public interface IFormFileldProvider
    {
        void Insert(FormFileldEntity entity);

        void Update(FormFileldEntity entity);

        void Delete(object keyValue);

        FormFileldEntity FindEntity(object keyValue);

        IEnumerable<FormFileldEntity> GetPagedList(out string pager, string query, int index, int size, string parentIds, string title, string name);

        bool Exists(string fieldname, string fieldId, string categoryId);

        void CopyField(string parentId, string copyId);

        IEnumerable<FileldOptionEntity> GetFileldOption();
    }
}
