/*
 * Declares storage for customer-uploaded files: insert, update, lookup and paged listing, and
 * deletion by key or by upload id plus batch id. InsertTempFile returns an int. CloneAsUpload
 * takes a task id and a batch id and returns the resulting upload records.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 客户上传资料服务接口
    /// </summary>
    public interface ICustomUploadService
    {
        void Insert(CustomUploadEntity entity);

        void Update(CustomUploadEntity entity);

        int InsertTempFile(CustomUploadEntity entity);

        void Delete(object keyValue);

        void Delete(int UPLOAD_ID, string batchID);

        CustomUploadEntity FindEntity(object keyValue);

        IEnumerable<CustomUploadEntity> GetPagedList(out string pager, string query, string keyword = "");

        IEnumerable<CustomUploadEntity> CloneAsUpload(string taskID, string batchId);
    }
}
