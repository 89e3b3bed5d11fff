/*
 * Forwards upload-record operations to ICustomUploadProvider: insert, update, temp-file insert,
 * two forms of delete, lookup by key, a paged list, and CloneAsUpload, which passes a task id and
 * batch id. The paged list takes its page number and size from PagingHelper; every other call
 * passes its arguments through and returns the provider's result unchanged.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using MiveNex.Util;

namespace GaltaTix.Service
{
    public class CustomUploadService : ICustomUploadService
    {
        private ICustomUploadProvider provider;

        public CustomUploadService(ICustomUploadProvider _provider)
        {
            provider = _provider;
        }
        public void Insert(CustomUploadEntity entity)
        {
            provider.Insert(entity);
        }

        public void Update(CustomUploadEntity entity)
        {
            provider.Update(entity);
        }

        /// <summary>
        /// Returns the int the provider gives back for the inserted temp file, untouched.
        /// </summary>
        public int InsertTempFile(CustomUploadEntity entity)
        {
            return provider.InsertTempFile(entity);
        }

        public void Delete(object keyValue)
        {
            provider.Delete(keyValue);
        }

        /// <summary>
        /// Overload of Delete keyed by UPLOAD_ID together with batchID rather than a single key
        /// value.
        /// </summary>
        public void Delete(int UPLOAD_ID, string batchID)
        {
            provider.Delete(UPLOAD_ID, batchID);
        }

        public CustomUploadEntity FindEntity(object keyValue)
        {
            return provider.FindEntity(keyValue);
        }

        public IEnumerable<CustomUploadEntity> GetPagedList(out string pager, string query, string keyword = "")
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetPagedList(out pager, query, pageNumber, pageSize, keyword);
        }

        public IEnumerable<CustomUploadEntity> CloneAsUpload(string taskID, string batchId)
        {
            return provider.CloneAsUpload(taskID, batchId);
        }
    }
}
