/*
 * Declares a staff member's workflow queues: items to sign, tasks in hand and completed tasks,
 * each as a paged list and as a count. Every call takes staffID and isIsSuper. The paged lists
 * take an explicit index and size and optional task number and title filters, and they return a
 * pager string through an out parameter. The completed list also takes a send-time range.
 */
using System;
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 我的流程任务服务接口
    /// </summary>
    public interface IMyTaskService
    {
        IEnumerable<MyTaskEntity> GetPagedSignList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string taskNo = "", string title = "");

        int GetSignCount(int staffID, bool isIsSuper);

        IEnumerable<MyTaskEntity> GetPagedTaskList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string taskNo = "", string title = "");

        IEnumerable<MyTaskEntity> GetPagedCompleteList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, DateTime startSendTime, DateTime endSendTime, string taskNo = "", string title = "");

        int GetTaskCount(int staffID, bool isIsSuper);

        int GetCompleteCount(int staffID, bool isIsSuper);
    }
}
