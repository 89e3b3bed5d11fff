/*
 * Declares the operations on customer applications. These cover plain CRUD, task-number
 * generation, committing an application with an ErrorResultEntity result, and per-field reads.
 * They also cover status, reason and look-flag updates, short-message sending, and a monthly
 * report as a DataTable keyed by a yyyyMM string. Listing methods split into the applicant's own
 * view, found by a source id and category, and staff views that take a staff id plus a super flag.
 * The paged variants return pager markup through an out string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 客户申请数据操作接口
    /// </summary>
    public interface ICustomApplyProvider
    {
        void Insert(CustomApplyEntity entity);

        void Update(CustomApplyEntity entity);

        void Delete(object keyValue);

        string GetTaskNo();

        ErrorResultEntity CommitApply(CustomApplyEntity entity);

        CustomApplyEntity FindEntity(object keyValue);

        object GetFieldValue(string keyValue, string fieldName);

        CustomApplyEntity GetMyApplyEntity(string keyValue);

        CustomApplyEntity GetMyApplyDetailsEntity(string keyValue);

        IEnumerable<CustomUploadEntity> GetMyApplyUpload(string fileTagName);

        IEnumerable<CustomApplyEntity> GetPagedList(out string pager, string query, int index, int size, string keyword = "");

        IEnumerable<CustomApplyEntity> GetMyPendingList(out string pager, string query, int index, int size, int staffId, bool isIsSuper, string keyword = "");

        IEnumerable<CustomApplyEntity> GetMyHandleList(out string pager, string query, int index, int size, int staffId, string keyword = "");

        IEnumerable<CustomApplyEntity> GetMyApplyList(string sourceId, int categoryId);

        void RevokeMyApply(string keyValue);

        void UpdateStatus(Guid taskID, int status);

        void UpdateStatusReason(CustomApplyEntity entity);

        IEnumerable<CustomApplyEntity> GetPendingPagedList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string taskNo = "", string title = "");

        IEnumerable<CustomApplyEntity> GetApplyPagedList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string keyword = "");

        void UpdateLookFlag(Guid taskID, int lookFlag);

        int GetLookFlagCount(string openId);

        void SendMsg(ShortMsgEntity entity);

        DataTable GetReportList(string yyyyMM, string keyword = "");
    }
}
