/*
 * Reads workflow task steps for a staff member's task pages. It covers steps waiting to be
 * claimed, steps already assigned, and completed steps, each as a paged list with pager markup,
 * plus integer counts. Each list method builds SQL text in a StringBuilder and adds optional
 * CHARINDEX filters, bound through the anonymous parameter object. It then hands the text and an
 * order clause to the inherited GetPagedList, which returns one page and reports the total through
 * recordCount; that total feeds PagingHelper.GetPagerHtml. The count methods open Connection in a
 * using block and read the first integer of a COUNT query. Non-super users get extra staff-based
 * conditions, and the write and single-lookup operations throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using GaltaTix.Entity;
using MiveNex.Util;
using GaltaTix.DBProvider;

namespace GaltaTix.DBProvider.SQLServer
{
    public class MyTaskProvider : SQLServerProvider, IMyTaskProvider
    {
        /// <summary>
        /// Insert, Update, Delete and FindEntity all throw NotSupportedException, so this provider
        /// only reads.
        /// </summary>
        public void Insert(MyTaskEntity entity)
        {
            throw new NotSupportedException();
        }

        public void Update(MyTaskEntity entity)
        {
            throw new NotSupportedException();
        }

        public void Delete(object keyValue)
        {
            throw new NotSupportedException();
        }

        public MyTaskEntity FindEntity(object keyValue)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lists open sign-off steps nobody has claimed yet. A step qualifies when ACT_STATUS is 0,
        /// IS_SIGN is 1 and RECEIVE_ID is null, and its task is not deleted and has TASK_STATUS 0
        /// or 1. Rows are ordered by TASK_LEVEL descending, then by SENDER_TIME ascending.
        /// </summary>
        public IEnumerable<MyTaskEntity> GetPagedSignList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string taskNo = "", string title="")
        {
            var sb = new StringBuilder();
            sb.Append("SELECT ");
            sb.Append("a.STEP_ID,");
            sb.Append("a.TASK_ID,");
            sb.Append("a.ACT_ID,");
            sb.Append("a.SENDER_NAME,");
            sb.Append("a.SENDER_TIME,");
            sb.Append("a.RECEIVE_NAME,");
            sb.Append("a.RECEIVE_TIME,");
            sb.Append("a.COMPLETE_TIME,");
            sb.Append("a.ACT_STATUS,");
            sb.Append("a.STEP_NOTE,");
            sb.Append("b.PROC_ID,");
            sb.Append("b.ORGAN_ID,");
            sb.Append("b.TASK_NO,");
            sb.Append("b.TASK_TITLE,");
            sb.Append("b.TASK_DESC,");
            sb.Append("b.TASK_STATUS,");
            sb.Append("b.TASK_LEVEL,");
            sb.Append("b.ACT_NAMES,");
            sb.Append("c.ACT_NAME,");
            sb.Append("b.ALERT_LEVEL,");
            sb.Append("b.CREATE_TIME");
            // These are comma joins; the WHERE conditions below tie each step to its task through
            // TASK_ID and to its activity definition through ACT_ID.
            sb.Append(" FROM WF_TASK_STEP a,WF_TASK b,WF_ACTIVITY c ");
            sb.Append(" WHERE a.TASK_ID=b.TASK_ID ");
            sb.Append(" AND a.ACT_ID=c.ACT_ID ");
            sb.Append(" AND b.IS_DEL=0 ");
            sb.Append(" AND a.ACT_STATUS=0 ");
            sb.Append(" AND a.IS_SIGN=1 ");
            sb.Append(" AND b.TASK_STATUS IN (0,1) ");
            sb.Append(" AND a.RECEIVE_ID is null ");
            // CHARINDEX(...)>0 is a substring test, so taskNo "015" matches TASK_NO "T20015A". The
            // value is bound as @TASK_NO rather than written into the text.
            if (!taskNo.IsEmpty())
            {
                sb.Append(" AND CHARINDEX(@TASK_NO,b.TASK_NO)>0");
            }
            if (!title.IsEmpty())
            {
                sb.Append(" AND CHARINDEX(@TASK_TITLE,b.TASK_TITLE)>0");
            }
            // For non-super users two conditions narrow the rows. The activity must be received by
            // a role that the staff holds in S_STAFF_ROLES, and the task's ORGAN_ID must appear in
            // the staff's ORGAN_PRIVS list.
            if (!isIsSuper)
            {
                sb.AppendFormat("AND c.RECEIVE_TYPE='ROLE' AND EXISTS(select ROLE_ID from S_STAFF_ROLES where STAFF_ID={0} and ROLE_ID=c.RECEIVE_ID)", staffID);
                // Both sides are wrapped in commas so only whole list items match: ORGAN_ID 12
                // matches ORGAN_PRIVS "3,12" (",12," is inside ",3,12,") but does not match "112".
                sb.AppendFormat("AND EXISTS(select STAFF_ID from S_STAFF where STAFF_ID={0} and CHARINDEX(','+CAST(b.ORGAN_ID as varchar)+',' , ','+ORGAN_PRIVS+',')>0)", staffID);
            }

            int recordCount;
            // The parameter object always carries both TASK_NO and TASK_TITLE, even when the SQL
            // text does not reference them.
            var data = GetPagedList<MyTaskEntity>(out recordCount, index, size, sb.ToString(), "TASK_LEVEL DESC,SENDER_TIME", new { TASK_NO = taskNo, TASK_TITLE = title });
            // recordCount, filled by GetPagedList, drives the pager together with size, index and
            // the query string.
            pager = PagingHelper.GetPagerHtml(recordCount, size, index, query);
            return data;
        }

        /// <summary>
        /// Counts the same unclaimed sign-off steps as GetPagedSignList, with the same role and
        /// organ checks for non-super users, but without the task number or title filters.
        /// </summary>
        public int GetSignCount(int staffID, bool isIsSuper)
        {
            int count = 0;
            using (var sqlConnection = Connection)
            {
                var sb = new StringBuilder();
                sb.Append("SELECT COUNT(1) ");
                sb.Append(" FROM WF_TASK_STEP a,WF_TASK b,WF_ACTIVITY c ");
                sb.Append(" WHERE a.TASK_ID=b.TASK_ID ");
                sb.Append(" AND a.ACT_ID=c.ACT_ID ");
                sb.Append(" AND b.IS_DEL=0 ");
                sb.Append(" AND a.ACT_STATUS=0 ");
                sb.Append(" AND a.IS_SIGN=1 ");
                sb.Append(" AND b.TASK_STATUS IN (0,1) ");
                sb.Append(" AND a.RECEIVE_ID is null ");

                if (!isIsSuper)
                {
                    sb.AppendFormat("AND c.RECEIVE_TYPE='ROLE' AND EXISTS(select ROLE_ID from S_STAFF_ROLES where STAFF_ID={0} and ROLE_ID=c.RECEIVE_ID)", staffID);
                    sb.AppendFormat("AND EXISTS(select STAFF_ID from S_STAFF where STAFF_ID={0} and CHARINDEX(','+CAST(b.ORGAN_ID as varchar)+',' , ','+ORGAN_PRIVS+',')>0)", staffID);
                }
                // FirstOrDefault yields 0 if the query returns no row.
                count = sqlConnection.Query<int>(sb.ToString()).FirstOrDefault();
            }
            return count;
        }

        /// <summary>
        /// Lists active steps that already have a receiver. For a non-super user it returns only
        /// steps whose RECEIVE_ID equals staffID; for a super user it returns every step with any
        /// receiver. IS_SIGN is not filtered, and RECEIVE_ID and IS_SIGN are selected. The ordering
        /// matches the sign list.
        /// </summary>
        public IEnumerable<MyTaskEntity> GetPagedTaskList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string taskNo = "", string title = "")
        {
            var sb = new StringBuilder();
            sb.Append("SELECT ");
            sb.Append("a.STEP_ID,");
            sb.Append("a.TASK_ID,");
            sb.Append("a.ACT_ID,");
            sb.Append("a.SENDER_NAME,");
            sb.Append("a.SENDER_TIME,");
            sb.Append("a.RECEIVE_ID,");
            sb.Append("a.RECEIVE_NAME,");
            sb.Append("a.RECEIVE_TIME,");
            sb.Append("a.COMPLETE_TIME,");
            sb.Append("a.ACT_STATUS,");
            sb.Append("a.IS_SIGN,");
            sb.Append("a.STEP_NOTE,");
            sb.Append("b.PROC_ID,");
            sb.Append("b.ORGAN_ID,");
            sb.Append("b.TASK_NO,");
            sb.Append("b.TASK_TITLE,");
            sb.Append("b.TASK_DESC,");
            sb.Append("b.TASK_STATUS,");
            sb.Append("b.TASK_LEVEL,");
            sb.Append("b.ACT_NAMES,");
            sb.Append("c.ACT_NAME,");
            sb.Append("b.ALERT_LEVEL,");
            sb.Append("b.CREATE_TIME");
            sb.Append(" FROM WF_TASK_STEP a,WF_TASK b,WF_ACTIVITY c ");
            sb.Append(" WHERE a.TASK_ID=b.TASK_ID ");
            sb.Append(" AND a.ACT_ID=c.ACT_ID ");
            sb.Append(" AND b.IS_DEL=0 ");
            sb.Append(" AND a.ACT_STATUS=0 ");
            sb.Append(" AND b.TASK_STATUS IN (0,1) ");
            if (!isIsSuper)
            {
                sb.AppendFormat("AND a.RECEIVE_ID={0}", staffID);
            }
            else
            {
                sb.Append("AND a.RECEIVE_ID is not null");
            }
            if (!taskNo.IsEmpty())
            {
                sb.Append(" AND CHARINDEX(@TASK_NO,b.TASK_NO)>0");
            }
            if (!title.IsEmpty())
            {
                sb.Append(" AND CHARINDEX(@TASK_TITLE,b.TASK_TITLE)>0");
            }
            int recordCount;
            var data = GetPagedList<MyTaskEntity>(out recordCount, index, size, sb.ToString(), "TASK_LEVEL DESC,SENDER_TIME", new { TASK_NO = taskNo, TASK_TITLE = title });
            pager = PagingHelper.GetPagerHtml(recordCount, size, index, query);
            return data;
        }

        /// <summary>
        /// Counts pending applications rather than task steps: non-deleted OC_CUSTOM_APPLY rows
        /// with APPLY_STATUS 0. For non-super users it counts only applications whose category is
        /// linked to the staff in V_STAFF_CATEGORY and whose S_STAFF row has IS_SUPER=0.
        /// </summary>
        public int GetTaskCount(int staffID, bool isIsSuper)
        {
            int count = 0;
            using (var sqlConnection = Connection)
            {
                var sb = new StringBuilder();
                sb.Append("SELECT COUNT(1)");
                sb.Append(" FROM OC_CUSTOM_APPLY A");
                // The LEFT JOIN keeps applications that have no matching category row; it adds no
                // filter of its own.
                sb.Append(" LEFT JOIN OC_SETUP_CATEGORY B ON A.CATEGORY_ID=B.CATEGORY_ID");
                sb.Append(" WHERE A.APPLY_STATUS =0 AND A.IS_DEL=0 ");
                if (!isIsSuper)
                    sb.AppendFormat(" AND EXISTS(select 1 FROM V_STAFF_CATEGORY C,S_STAFF D WHERE C.STAFF_ID=D.STAFF_ID AND C.CATEGORY_ID=A.CATEGORY_ID AND C.STAFF_ID={0} AND D.IS_SUPER=0)", staffID);

                count = sqlConnection.Query<int>(sb.ToString()).FirstOrDefault();
            }
            return count;
        }

        /// <summary>
        /// Lists completed steps (ACT_STATUS=1) of tasks with status 0, 1 or 4. Results are limited
        /// to the staff's own steps unless the user is super, filtered by COMPLETE_TIME within the
        /// date range, and ordered by newest completion first.
        /// </summary>
        public IEnumerable<MyTaskEntity> GetPagedCompleteList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, DateTime startSendTime, DateTime endSendTime,string taskNo = "", string title="")
        {           
            var sb = new StringBuilder();
            sb.Append("SELECT ");
            sb.Append("a.STEP_ID,");
            sb.Append("a.TASK_ID,");
            sb.Append("a.ACT_ID,");
            sb.Append("a.SENDER_NAME,");
            sb.Append("a.SENDER_TIME,");
            sb.Append("a.RECEIVE_NAME,");
            sb.Append("a.RECEIVE_TIME,");
            sb.Append("a.COMPLETE_TIME,");
            sb.Append("a.ACT_STATUS,");
            sb.Append("a.STEP_NOTE,");
            sb.Append("b.PROC_ID,");
            sb.Append("b.ORGAN_ID,");
            sb.Append("b.TASK_NO,");
            sb.Append("b.TASK_TITLE,");
            sb.Append("b.TASK_DESC,");
            sb.Append("b.TASK_STATUS,");
            sb.Append("b.TASK_LEVEL,");
            sb.Append("b.ACT_NAMES,");
            sb.Append("c.ACT_NAME,");
            sb.Append("b.ALERT_LEVEL,");
            sb.Append("b.CREATE_TIME");
            sb.Append(" FROM WF_TASK_STEP a,WF_TASK b,WF_ACTIVITY c ");
            sb.Append(" WHERE a.TASK_ID=b.TASK_ID ");
            sb.Append(" AND a.ACT_ID=c.ACT_ID ");
            sb.Append(" AND b.IS_DEL=0 ");
            sb.Append(" AND a.ACT_STATUS=1 ");
            sb.Append(" AND b.TASK_STATUS IN (0,1,4) ");
            if (!isIsSuper)
            {
                sb.AppendFormat("AND a.RECEIVE_ID={0}", staffID);
            }
            if (!taskNo.IsEmpty())
            {
                sb.Append(" AND CHARINDEX(@TASK_NO,b.TASK_NO)>0");
            }
            if (!title.IsEmpty())
            {
                sb.Append(" AND CHARINDEX(@TASK_TITLE,b.TASK_TITLE)>0");
            }

            int recordCount;
            // Only the date part of each bound is kept. The end is pushed one day forward and
            // compared with a strict less-than, so the whole end day is included: start and end
            // both on day D give COMPLETE_TIME >= D and < D+1. Both bounds go in as yyyy-MM-dd
            // text literals.
            sb.AppendFormat(" AND a.COMPLETE_TIME>='{0}' AND a.COMPLETE_TIME<'{1}'",startSendTime.ToString("yyyy-MM-dd"),endSendTime.AddDays(1).ToString("yyyy-MM-dd"));
            var data = GetPagedList<MyTaskEntity>(out recordCount, index, size, sb.ToString(), "COMPLETE_TIME DESC", new { TASK_NO = taskNo, TASK_TITLE = title });
            pager = PagingHelper.GetPagerHtml(recordCount, size, index, query);
            return data;
        }

        /// <summary>
        /// Counts non-deleted OC_CUSTOM_APPLY rows whose STAFF_ID equals the given staff,
        /// regardless of APPLY_STATUS.
        /// </summary>
        public int GetCompleteCount(int staffID, bool isIsSuper)
        {
            int count = 0;
            using (var sqlConnection = Connection)
            {
                var sb = new StringBuilder();
                sb.Append("SELECT COUNT(1)");
                sb.Append(" FROM OC_CUSTOM_APPLY A");
                sb.Append(" LEFT JOIN OC_SETUP_CATEGORY B ON A.CATEGORY_ID=B.CATEGORY_ID");
                sb.Append(" WHERE A.IS_DEL=0 ");
                sb.AppendFormat(" AND A.STAFF_ID={0}", staffID);
                count = sqlConnection.Query<int>(sb.ToString()).FirstOrDefault();
            }
            return count;
        }
    }
}
