/*
 * Fronts ICustomApplyProvider for custom applications: creating, editing, deleting, committing and
 * revoking them, status, reason and look-flag updates, upload and report lookups, task numbers and
 * short messages. Every method forwards its arguments to the provider method of the same name and
 * returns its result unchanged, so validation and persistence happen in the provider. Paged
 * queries come in two forms: GetPagedList, GetMyPendingList and GetMyHandleList take page number
 * and size from PagingHelper, while GetPendingPagedList and GetApplyPagedList receive index and
 * size from the caller. No state is held beyond the provider reference.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using System.Data;
using System;
using System.Collections;
using MiveNex.Util;

namespace GaltaTix.Service
{
    public class CustomApplyService : ICustomApplyService
    {
        private ICustomApplyProvider provider;
        public CustomApplyService(ICustomApplyProvider _provider)
        {
            provider = _provider;
        }
        public void Insert(CustomApplyEntity entity)
        {
            provider.Insert(entity);
        }

        public void Update(CustomApplyEntity entity)
        {
            provider.Update(entity);
        }

        public void Delete(object keyValue)
        {
            provider.Delete(keyValue);
        }

        public CustomApplyEntity FindEntity(object keyValue)
        {
            return provider.FindEntity(keyValue);
        }

        public IEnumerable<CustomApplyEntity> GetPagedList(out string pager, string query, string keyword = "")
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetPagedList(out pager, query, pageNumber, pageSize, keyword);
        }

        /// <summary>
        /// Page number and size come from PagingHelper; staffId and isIsSuper pass through
        /// untouched, so any filtering by staff happens in the provider.
        /// </summary>
        public IEnumerable<CustomApplyEntity> GetMyPendingList(out string pager, string query, int staffId, bool isIsSuper, string keyword = "")
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetMyPendingList(out pager, query, pageNumber, pageSize, staffId, isIsSuper, keyword);
        }

        public CustomApplyEntity GetMyApplyEntity(string keyValue)
        {
            return provider.GetMyApplyEntity(keyValue);
        }

        public CustomApplyEntity GetMyApplyDetailsEntity(string keyValue)
        {
            return provider.GetMyApplyDetailsEntity(keyValue);
        }

        /// <summary>
        /// Returns whatever ErrorResultEntity the provider builds; the result is not checked or
        /// changed here.
        /// </summary>
        public ErrorResultEntity CommitApply(CustomApplyEntity entity)
        {
            return provider.CommitApply(entity);
        }

        public IEnumerable<CustomApplyEntity> GetMyApplyList(string sourceId, int categoryId)
        {
            return provider.GetMyApplyList(sourceId, categoryId);
        }

        public void RevokeMyApply(string keyValue)
        {
            provider.RevokeMyApply(keyValue);
        }

        /// <summary>
        /// Unlike GetPagedList, the caller supplies index and size here; taskNo and title default
        /// to empty strings when left out.
        /// </summary>
        public IEnumerable<CustomApplyEntity> GetPendingPagedList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string taskNo = "", string title = "")
        {
            return provider.GetPendingPagedList(out pager, query, index, size, staffID, isIsSuper, taskNo, title);
        }

        /// <summary>
        /// The value comes back as object, so callers must cast it to the type they expect.
        /// </summary>
        public object GetFieldValue(string keyValue, string fieldName)
        {
            return provider.GetFieldValue(keyValue, fieldName);
        }

        /// <summary>
        /// status is an int passed through as is; no range is enforced here.
        /// </summary>
        public void UpdateStatus(Guid taskID, int status)
        {
            provider.UpdateStatus(taskID, status);
        }

        public void UpdateStatusReason(CustomApplyEntity entity)
        {
            provider.UpdateStatusReason(entity);
        }

        public void UpdateLookFlag(Guid taskID, int lookFlag)
        {
            provider.UpdateLookFlag(taskID, lookFlag);
        }

        public int GetLookFlagCount(string openId)
        {
            return provider.GetLookFlagCount(openId);
        }

        public IEnumerable<CustomUploadEntity> GetMyApplyUpload(string fileTagName)
        {
            return provider.GetMyApplyUpload(fileTagName);
        }

        /// <summary>
        /// Also paged with caller-supplied index and size rather than PagingHelper.
        /// </summary>
        public IEnumerable<CustomApplyEntity> GetApplyPagedList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string keyword = "")
        {
            return provider.GetApplyPagedList(out pager, query, index, size, staffID, isIsSuper, keyword);
        }

        public IEnumerable<CustomApplyEntity> GetMyHandleList(out string pager, string query, int staffId, string keyword = "")
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetMyHandleList(out pager, query, pageNumber, pageSize, staffId, keyword);
        }

        public void SendMsg(ShortMsgEntity entity)
        {
            provider.SendMsg(entity);
        }

        public string GetTaskNo()
        {
            return provider.GetTaskNo();
        }


        /// <summary>
        /// The yyyyMM string and keyword are forwarded unchanged; the month value is not parsed or
        /// checked here.
        /// </summary>
        public DataTable GetReportList(string yyyyMM, string keyword = "")
        {
            return provider.GetReportList(yyyyMM, keyword);
        }
    }
}
