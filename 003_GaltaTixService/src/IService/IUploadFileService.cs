/*
 * Declares per-category upload settings: insert, update, delete and lookup, a paged list filtered
 * by parent ids and keyword, and CopyUploadFile, which takes a parent id and a copy id.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 栏目上传资料设置服务接口
    /// </summary>
    public interface IUploadFileService
    {
        void Insert(UploadFileEntity entity);

        void Update(UploadFileEntity entity);

        void Delete(object keyValue);

        UploadFileEntity FindEntity(object keyValue);

        IEnumerable<UploadFileEntity> GetPagedList(out string pager, string query, string parentIds, string keyword = "");

        void CopyUploadFile(string parentId, string copyId);
    }
}
