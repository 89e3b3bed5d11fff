/*
 * Forwards a staff member's task queries to IMyTaskProvider: three paged lists (sign, task,
 * complete) and three matching counts, each taking staffID and isIsSuper. The paged lists get
 * index and size from the caller rather than from PagingHelper, and the provider fills pager
 * through the out parameter.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using System.Collections;
using System;

namespace GaltaTix.Service
{
    public class MyTaskService : IMyTaskService
    {
        private IMyTaskProvider provider;
        public MyTaskService(IMyTaskProvider _provider)
        {
            provider = _provider;
        }

        /// <summary>
        /// taskNo and title default to empty strings when omitted.
        /// </summary>
        public IEnumerable<MyTaskEntity> GetPagedSignList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string taskNo = "", string title = "")
        {
            return provider.GetPagedSignList(out pager, query, index, size, staffID, isIsSuper, taskNo, title);
        }

        /// <summary>
        /// The count comes straight from the provider; nothing here ties it to a paged list's
        /// results.
        /// </summary>
        public int GetSignCount(int staffID, bool isIsSuper)
        {
            return provider.GetSignCount(staffID, isIsSuper);
        }

        public IEnumerable<MyTaskEntity> GetPagedTaskList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string taskNo = "", string title = "")
        {
            return provider.GetPagedTaskList(out pager, query, index, size, staffID, isIsSuper, taskNo, title);
        }

        /// <summary>
        /// startSendTime and endSendTime are passed unchecked, so an end before the start reaches
        /// the provider as is.
        /// </summary>
        public IEnumerable<MyTaskEntity> GetPagedCompleteList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, DateTime startSendTime, DateTime endSendTime, string taskNo = "", string title = "")
        {
            return provider.GetPagedCompleteList(out pager, query, index, size, staffID, isIsSuper, startSendTime, endSendTime, taskNo, title);
        }

        public int GetTaskCount(int staffID, bool isIsSuper)
        {
            return provider.GetTaskCount(staffID, isIsSuper);
        }

        public int GetCompleteCount(int staffID, bool isIsSuper)
        {
            return provider.GetCompleteCount(staffID, isIsSuper);
        }
    }
}
