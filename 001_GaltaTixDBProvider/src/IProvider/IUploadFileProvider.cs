/*
 * Declares operations on a category's upload settings: CRUD, a paged search by parent ids and
 * keyword, and copying one category's settings to another.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 栏目上传资料设置数据操作接口
    /// </summary>
    public interface IUploadFileProvider
    {
        void Insert(UploadFileEntity entity);

        void Update(UploadFileEntity entity);

        void Delete(object keyValue);

        UploadFileEntity FindEntity(object keyValue);

        IEnumerable<UploadFileEntity> GetPagedList(out string pager, string query, int index, int size, string parentIds, string keyword = "");

        void CopyUploadFile(string parentId, string copyId);
    }
}
