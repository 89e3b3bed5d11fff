/*
 * Declares the life of a customer application: create, update, delete, lookup, commit, revoke, and
 * changes to status, reason and look flag. It also declares pending, handled, own and report
 * lists. Staff-facing lists take a staff id and an isIsSuper flag. Paged variants return a pager
 * string through an out parameter, and some of them take an explicit index and size.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 客户申请服务接口
    /// </summary>
    public interface ICustomApplyService
    {
        void Insert(CustomApplyEntity entity);

        void Update(CustomApplyEntity entity);

        void Delete(object keyValue);

        CustomApplyEntity FindEntity(object keyValue);

        IEnumerable<CustomApplyEntity> GetPagedList(out string pager, string query, string keyword = "");

        IEnumerable<CustomApplyEntity> GetMyPendingList(out string pager, string query, int staffId, bool isIsSuper, string keyword = "");

        CustomApplyEntity GetMyApplyEntity(string keyValue);

        CustomApplyEntity GetMyApplyDetailsEntity(string keyValue);

        /// <summary>
        /// Commit reports its outcome through the returned ErrorResultEntity instead of returning
        /// nothing.
        /// </summary>
        ErrorResultEntity CommitApply(CustomApplyEntity entity);

        IEnumerable<CustomApplyEntity> GetMyApplyList(string sourceId, int categoryId);

        void RevokeMyApply(string keyValue);

        IEnumerable<CustomApplyEntity> GetPendingPagedList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string taskNo = "", string title = "");

        object GetFieldValue(string keyValue, string fieldName);

        /// <summary>
        /// Status and look flag are keyed by the task Guid, while the other lookups take a string
        /// or object key.
        /// </summary>
        void UpdateStatus(Guid taskID, int status);

        void UpdateStatusReason(CustomApplyEntity entity);

        void UpdateLookFlag(Guid taskID, int lookFlag);

        int GetLookFlagCount(string openId);

        IEnumerable<CustomUploadEntity> GetMyApplyUpload(string fileTagName);

        IEnumerable<CustomApplyEntity> GetApplyPagedList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string keyword = "");

        IEnumerable<CustomApplyEntity> GetMyHandleList(out string pager, string query, int staffId, string keyword = "");

        void SendMsg(ShortMsgEntity entity);

        string GetTaskNo();

        DataTable GetReportList(string yyyyMM, string keyword = "");
    }
}
