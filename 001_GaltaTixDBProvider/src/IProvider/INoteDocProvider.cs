/*
 * Declares operations on notice documents: CRUD, a separate URL update, and a paged search scoped
 * by parent ids and keyword that returns pager markup through an out string.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 须知文档数据操作接口
    /// </summary>
    public interface INoteDocProvider
    {
        void Insert(NoteDocEntity entity);

        void Update(NoteDocEntity entity);

        void UpdateURL(NoteDocEntity entity);

        void Delete(object keyValue);

        NoteDocEntity FindEntity(object keyValue);

        IEnumerable<NoteDocEntity> GetPagedList(out string pager, string query, int index, int size, string parentIds, string keyword = "");
    }
}
