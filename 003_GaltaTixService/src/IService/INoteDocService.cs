/*
 * Declares notice documents: insert, update, delete and lookup by key, a separate URL update, and
 * a paged list filtered by parent ids and keyword.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 须知文档服务接口
    /// </summary>
    public interface INoteDocService
    {
        void Insert(NoteDocEntity entity);

        void Update(NoteDocEntity entity);

        void UpdateURL(NoteDocEntity entity);

        void Delete(object keyValue);

        NoteDocEntity FindEntity(object keyValue);

        IEnumerable<NoteDocEntity> GetPagedList(out string pager, string query, string parentIds, string keyword = "");
    }
}
