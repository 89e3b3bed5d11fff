/*
 * Data access for customer applications on SQL Server, built on the SQLServerProvider helpers and
 * Dapper. CommitApply saves a new application and links its uploaded files in one transaction, and
 * GetTaskNo asks a stored procedure for the next task number. The read methods join the category
 * and upload-setup tables to fill CustomApplyEntity and CustomUploadEntity lists. Several methods
 * change APPLY_STATUS, IS_DEL or IS_LOOK, and those same columns drive the filters of the list
 * queries. So a change to a status value or a flag must be made consistently in both the writers
 * and the readers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GaltaTix.Entity;
using MiveNex.Util;
using System.Data;
using Dapper;

namespace GaltaTix.DBProvider.SQLServer
{
    public class CustomApplyProvider:SQLServerProvider,ICustomApplyProvider
    {
        /// <summary>
        /// Inserts a row using a narrower column set than CommitApply: TASK_ID, TASK_NO,
        /// CATEGORY_ID and the extra type and remark columns are not written, and uploads are not
        /// linked.
        /// </summary>
        public void Insert(CustomApplyEntity entity)
        {
            string strSql = @"INSERT INTO OC_CUSTOM_APPLY(APPLY_DATE,CLIENT_NO,CLIENT_NAME,ADDRESS,ID_CARD_TYPE,ID_CARD,TEL,MOBILE,RELATION,MAST_CLIENT_NO,NEW_CLIENT_NAME,NEW_ADDRESS,NEW_ID_CARD_TYPE,NEW_ID_CARD,NEW_TEL,NEW_MOBILE,NEW_RELATION,REPAIR_REASON,Suggestion,REQUIRE,REMARK,CREATE_NAME,CREATE_ID_CARD,CREATE_MOBILE,DATA_SOURCE,SOURCE_ID,APPLY_STATUS,STATUS_DATE,STATUS_REASON,IS_DEL)
                 VALUES(@APPLY_DATE,@CLIENT_NO,@CLIENT_NAME,@ADDRESS,@ID_CARD_TYPE,@ID_CARD,@TEL,@MOBILE,@RELATION,@MAST_CLIENT_NO,@NEW_CLIENT_NAME,@NEW_ADDRESS,@NEW_ID_CARD_TYPE,@NEW_ID_CARD,@NEW_TEL,@NEW_MOBILE,@NEW_RELATION,@REPAIR_REASON,@Suggestion,@REQUIRE,@REMARK,@CREATE_NAME,@CREATE_ID_CARD,@CREATE_MOBILE,@DATA_SOURCE,@SOURCE_ID,@APPLY_STATUS,@STATUS_DATE,@STATUS_REASON,@IS_DEL)";

            ExecuteBySql(strSql, entity);
        }
        /// <summary>
        /// Overwrites every listed column from the entity, keyed on TASK_ID, so the caller must
        /// pass a fully populated entity or fields will be blanked; columns not named here
        /// (TASK_NO, CATEGORY_ID, STAFF_ID and others) keep their stored values.
        /// </summary>
        public void Update(CustomApplyEntity entity)
        {
            string strSql = @"UPDATE OC_CUSTOM_APPLY SET APPLY_DATE=@APPLY_DATE,CLIENT_NO=@CLIENT_NO,CLIENT_NAME=@CLIENT_NAME,ADDRESS=@ADDRESS,ID_CARD_TYPE=@ID_CARD_TYPE,ID_CARD=@ID_CARD,TEL=@TEL,MOBILE=@MOBILE,RELATION=@RELATION,MAST_CLIENT_NO=@MAST_CLIENT_NO,NEW_CLIENT_NAME=@NEW_CLIENT_NAME,NEW_ADDRESS=@NEW_ADDRESS,NEW_ID_CARD_TYPE=@NEW_ID_CARD_TYPE,NEW_ID_CARD=@NEW_ID_CARD,NEW_TEL=@NEW_TEL,NEW_MOBILE=@NEW_MOBILE,NEW_RELATION=@NEW_RELATION,REPAIR_REASON=@REPAIR_REASON,Suggestion=@Suggestion,REQUIRE=@REQUIRE,REMARK=@REMARK,CREATE_NAME=@CREATE_NAME,CREATE_ID_CARD=@CREATE_ID_CARD,CREATE_MOBILE=@CREATE_MOBILE,DATA_SOURCE=@DATA_SOURCE,SOURCE_ID=@SOURCE_ID,APPLY_STATUS=@APPLY_STATUS,STATUS_DATE=@STATUS_DATE,STATUS_REASON=@STATUS_REASON,IS_DEL=@IS_DEL
                 WHERE TASK_ID=@TASK_ID";

            ExecuteBySql(strSql, entity);
        }

        /// <summary>
        /// Soft delete: the row stays in the table with IS_DEL=1, which every list and count query
        /// in this class excludes through IS_DEL=0.
        /// </summary>
        public void Delete(object keyValue)
        {
            string strSql = @"UPDATE OC_CUSTOM_APPLY
                 SET IS_DEL=1
                 WHERE TASK_ID=@TASK_ID";

            // keyValue is turned to text and then to a Guid; a null keyValue throws
            // NullReferenceException at ToString before any SQL runs.
            ExecuteBySql(strSql, new { TASK_ID = keyValue.ToString().ToGuid() });
        }
        public string GetTaskNo()
        {
            string newTaskNo = "";
            using (var conn=this.Connection)
            {
                var parameter = new DynamicParameters();
                // CodeId and OrganId are always passed as 1, so every caller draws from the same
                // number sequence.
                parameter.Add("@CodeId", 1);
                parameter.Add("@OrganId", 1);
                parameter.Add("@NewCode", "", DbType.String, ParameterDirection.Output);
                conn.Execute("P_GetNewTaskNo", parameter, null, null, CommandType.StoredProcedure);
                // The output value can only be read after Execute has returned.
                newTaskNo = parameter.Get<string>("@NewCode");
            }
            return newTaskNo;
        }

        /// <summary>
        /// Saves a new application and attaches its uploads in one transaction, reporting the
        /// outcome through errCode and errMsg instead of throwing.
        /// </summary>
        public ErrorResultEntity CommitApply(CustomApplyEntity entity)
        {
            ErrorResultEntity errEntity = new ErrorResultEntity();
            using (var conn=this.Connection)
            {
                using (var trans=conn.BeginTransaction())
                {
                    // Any exception from either statement rolls back both, so an application is
                    // never left without its upload links, nor the uploads linked to an
                    // application that was not saved.
                    try
                    {
                        string strSql = @"
                        INSERT INTO OC_CUSTOM_APPLY(
                            TASK_ID,
                            TASK_NO,
                            PROJECT_NAME,
                            CATEGORY_ID,
                            APPLY_DATE,
                            CLIENT_NO,
                            CLIENT_NAME,
                            ADDRESS,
                            ID_CARD_TYPE,
                            ID_CARD,TEL,
                            MOBILE,
                            RELATION,
                            MAST_CLIENT_NO,
                            TAX_NO,
                            LADDER_NUM,
                            NEW_CLIENT_NAME,
                            NEW_ADDRESS,
                            NEW_ID_CARD_TYPE,
                            NEW_ID_CARD,
                            NEW_TEL,
                            NEW_MOBILE,
                            NEW_RELATION,
                            NEW_TAX_NO,
                            NEW_LADDER_NUM,
                            REASON,
                            REPAIR_TYPE,
                            REPORT_TYPE,
                            CHECK_METER_TYPE,
                            APPLY_TYPE,
                            REPAIR_REASON,
                            Suggestion,
                            REQUIRE,
                            REMARK,
                            REMARK2,
                            REMARK3,
                            REMARK4,
                            REMARK5,
                            REMARK6,
                            CREATE_NAME,
                            CREATE_ID_CARD,
                            CREATE_MOBILE,
                            DATA_SOURCE,
                            SOURCE_ID,
                            APPLY_STATUS,
                            STATUS_DATE,
                            STATUS_REASON,
                            IS_DEL)
                       VALUES(
                            @TASK_ID,
                            @TASK_NO,
                            @PROJECT_NAME,
                            @CATEGORY_ID,
                            @APPLY_DATE,
                            @CLIENT_NO,
                            @CLIENT_NAME,
                            @ADDRESS,
                            @ID_CARD_TYPE,
                            @ID_CARD,
                            @TEL,
                            @MOBILE,
                            @RELATION,
                            @MAST_CLIENT_NO,
                            @TAX_NO,
                            @LADDER_NUM,
                            @NEW_CLIENT_NAME,
                            @NEW_ADDRESS,
                            @NEW_ID_CARD_TYPE,
                            @NEW_ID_CARD,
                            @NEW_TEL,
                            @NEW_MOBILE,
                            @NEW_RELATION,
                            @NEW_TAX_NO,
                            @NEW_LADDER_NUM,
                            @REASON,
                            @REPAIR_TYPE,
                            @REPORT_TYPE,
                            @CHECK_METER_TYPE,
                            @APPLY_TYPE,
                            @REPAIR_REASON,
                            @Suggestion,
                            @REQUIRE,
                            @REMARK,
                            @REMARK2,
                            @REMARK3,
                            @REMARK4,
                            @REMARK5,
                            @REMARK6,
                            @CREATE_NAME,
                            @CREATE_ID_CARD,
                            @CREATE_MOBILE,
                            @DATA_SOURCE,
                            @SOURCE_ID,
                            @APPLY_STATUS,
                            @STATUS_DATE,
                            @STATUS_REASON,
                            @IS_DEL)";
                        conn.Execute(strSql,entity,trans);

                        // Uploads are first stored under a BATCH_ID; this claims all of them for
                        // the new TASK_ID, which is how GetMyApplyEntity and
                        // GetMyApplyDetailsEntity later find them.
                        string strSql2 = @"
                            UPDATE OC_CUSTOM_UPLOAD
                                   SET TASK_ID=@TASK_ID
                                WHERE BATCH_ID=@BATCH_ID
                            ";
                        // A batch with no upload rows updates nothing and is not treated as an
                        // error.
                        conn.Execute(strSql2,new { TASK_ID = entity.TASK_ID, BATCH_ID = entity.BATCH_ID },trans);
                        trans.Commit();

                        // errCode "1" marks success and is set only after Commit has returned.
                        errEntity.errCode = "1";
                        errEntity.errMsg = "成功";
                    }
                    catch (Exception ex)
                    {
                        trans.Rollback();
                        // errCode "-99" marks failure, and the exception text is passed back to
                        // the caller in errMsg.
                        errEntity.errCode = "-99";
                        errEntity.errMsg = ex.Message;
                    }
                }
            }
            return errEntity;
        }

        /// <summary>
        /// Returns the row for the key, or null when none matches, deleted rows included, since
        /// IS_DEL is not filtered.
        /// </summary>
        public CustomApplyEntity FindEntity(object keyValue)
        {
            string strSql = @"SELECT TASK_ID,APPLY_DATE,CLIENT_NO,CLIENT_NAME,ADDRESS,ID_CARD_TYPE,ID_CARD,TEL,MOBILE,RELATION,MAST_CLIENT_NO,NEW_CLIENT_NAME,NEW_ADDRESS,NEW_ID_CARD_TYPE,NEW_ID_CARD,NEW_TEL,NEW_MOBILE,NEW_RELATION,REPAIR_REASON,Suggestion,REQUIRE,REMARK,CREATE_NAME,CREATE_ID_CARD,CREATE_MOBILE,DATA_SOURCE,SOURCE_ID,APPLY_STATUS,STATUS_DATE,STATUS_REASON,IS_DEL
                 FROM OC_CUSTOM_APPLY
                 WHERE TASK_ID=@TASK_ID";

            CustomApplyEntity result = null;
            // The lambda assigns the row to the captured local result, which is how the value gets
            // out of Q.
            this.Q(conn =>
            {
                return result= conn.Query<CustomApplyEntity>(strSql, new { TASK_ID = keyValue.ToString().ToGuid() }).FirstOrDefault();
            });

            return result;
        }

        /// <summary>
        /// Reads a single column, chosen by name at run time, from the application with the given
        /// key, and returns null when no row matches.
        /// </summary>
        public object GetFieldValue(string keyValue, string fieldName)
        {
            object returnValue = null;
            using (var conn=this.Connection)
            {
                // The name is bracket-quoted with any ']' doubled so it stays one identifier; for
                // example "A]B" becomes "[A]]B]", and null becomes "[]".
                string columnName = "[" + (fieldName ?? "").Replace("]", "]]") + "]";
                string strSql = $@"
                        SELECT {columnName} FROM OC_CUSTOM_APPLY WHERE TASK_ID=@TASK_ID
                        ";
                // The value is read as a string whatever the column's SQL type.
                returnValue = conn.Query<string>(strSql.ToString(), new { TASK_ID = keyValue.ToGuid() }).FirstOrDefault();
            }
            return returnValue;
        }

        /// <summary>
        /// Loads one application with its category fields and a list of upload rows, one entry per
        /// uploaded file.
        /// </summary>
        public CustomApplyEntity GetMyApplyEntity(string keyValue)
        {
            //申请明细
            using (IDbConnection conn = Connection)
            {
                // A LEFT JOIN is used so an application whose category is missing is still
                // returned, with CATEGORY_NAME and API_URL left null.
                string strSql = @"
                 SELECT  TASK_ID,TASK_NO,PROJECT_NAME,APPLY_DATE,CLIENT_NO,CLIENT_NAME,ADDRESS
                         ,ID_CARD_TYPE,ID_CARD,TEL,MOBILE,RELATION,MAST_CLIENT_NO,NEW_CLIENT_NAME
                         ,NEW_ADDRESS,NEW_ID_CARD_TYPE,NEW_ID_CARD,NEW_TEL,NEW_MOBILE
                         ,NEW_RELATION,REPAIR_REASON,Suggestion,REQUIRE,REMARK
                         ,CREATE_NAME,CREATE_ID_CARD,CREATE_MOBILE,DATA_SOURCE
                         ,SOURCE_ID,APPLY_STATUS,STATUS_DATE,STATUS_REASON,A.IS_DEL
                         ,TAX_NO,LADDER_NUM,NEW_TAX_NO,NEW_LADDER_NUM,REASON
                         ,APPLY_TYPE,REPAIR_TYPE,REPORT_TYPE,CHECK_METER_TYPE
                         ,REMARK2,REMARK3,REMARK4,REMARK5,REMARK6
                         ,B.CATEGORY_ID,B.CATEGORY_NAME,B.API_URL
                 FROM OC_CUSTOM_APPLY A
                 LEFT JOIN OC_SETUP_CATEGORY B ON A.CATEGORY_ID=B.CATEGORY_ID
                      WHERE A.TASK_ID=@TASK_ID";

                CustomApplyEntity result = null;
                this.Q(dbConn =>
                {
                    return result = dbConn.Query<CustomApplyEntity>(strSql, new { TASK_ID = keyValue.ToGuid() }).FirstOrDefault();
                });
                // When no application matches, the upload query is skipped and null is returned.
                if (result == null)
                    return result;
                //获取上传资料
                var builder = new StringBuilder();
                builder.Append(@"SELECT B.FILE_NAME FILE_TAG_NAME,A.UPLOAD_ID,A.TASK_ID,A.UPLOAD_FILE_ID,A.FILE_NAME,A.UPLOAD_FILE,A.FILE_TAG,A.CREATE_TIME,A.CREATE_STAFF_ID");
                builder.Append(" FROM OC_CUSTOM_UPLOAD A");
                builder.Append(" LEFT JOIN OC_SETUP_UPLOAD_FILE B ON A.UPLOAD_FILE_ID=B.UPLOAD_FILE_ID");
                // The Guid is written into the text in quotes, and the ORDER BY below groups files
                // by their upload-setup entry.
                builder.AppendFormat(" WHERE A.TASK_ID='{0}'", keyValue.ToGuid());
                builder.Append(" ORDER BY A.UPLOAD_FILE_ID ");
                var list = FindList<CustomUploadEntity>(builder.ToString());
                result.CustomUploadList = list;
                return result;
            }
        }

        /// <summary>
        /// Loads one application like GetMyApplyEntity, but returns uploads as one entry per file
        /// tag, with all of that tag's files joined into one string.
        /// </summary>
        public CustomApplyEntity GetMyApplyDetailsEntity(string keyValue)
        {
            //申请明细
            using (IDbConnection conn = Connection)
            {
                string strSql = @"
                 SELECT  TASK_ID,APPLY_DATE,CLIENT_NO,CLIENT_NAME,ADDRESS
                         ,ID_CARD_TYPE,ID_CARD,TEL,MOBILE,RELATION,MAST_CLIENT_NO,NEW_CLIENT_NAME
                         ,NEW_ADDRESS,NEW_ID_CARD_TYPE,NEW_ID_CARD,NEW_TEL,NEW_MOBILE
                         ,NEW_RELATION,REPAIR_REASON,Suggestion,REQUIRE,REMARK
                         ,CREATE_NAME,CREATE_ID_CARD,CREATE_MOBILE,DATA_SOURCE
                         ,SOURCE_ID,APPLY_STATUS,STATUS_DATE,STATUS_REASON,A.IS_DEL
                         ,TAX_NO,LADDER_NUM,NEW_TAX_NO,NEW_LADDER_NUM,REASON
                         ,APPLY_TYPE,REPAIR_TYPE,REPORT_TYPE,CHECK_METER_TYPE
                         ,REMARK2,REMARK3,REMARK4,REMARK5,REMARK6,B.CATEGORY_ID,B.CATEGORY_NAME,B.API_URL
                 FROM OC_CUSTOM_APPLY A
                      LEFT JOIN OC_SETUP_CATEGORY B ON A.CATEGORY_ID=B.CATEGORY_ID 
                      WHERE TASK_ID=@TASK_ID ";

                CustomApplyEntity result = null;
                this.Q(dbConn =>
                {
                    return result = dbConn.Query<CustomApplyEntity>(strSql, new { TASK_ID = keyValue.ToGuid() }).FirstOrDefault();
                });
                // When no application matches, the upload query is skipped and null is returned.
                if (result == null)
                    return result;

                //获取上传资料
                string sql = $@" SELECT B.FILE_NAME,A.UPLOAD_FILE,B.SORT FROM OC_CUSTOM_UPLOAD A LEFT JOIN OC_SETUP_UPLOAD_FILE B ON A.UPLOAD_FILE_ID=B.UPLOAD_FILE_ID WHERE A.TASK_ID='{keyValue.ToGuid()}' ";
                // For each tag, FOR XML PATH('') concatenates ','+UPLOAD_FILE over the matching
                // rows and STUFF removes the leading comma; for example files x and y under one
                // tag give ",x,y" and then "x,y". The outer query groups by tag and orders the
                // tags by SORT.
                string newSql=$@"select stuff(
                                                (select ','+UPLOAD_FILE
                                                from ({sql}) b
                                                where a.FILE_NAME=b.FILE_NAME for xml path('')),1,1
                                                ,'') as UPLOAD_FILE,FILE_NAME FILE_TAG_NAME
                                                from ( {sql}) a
                                                group by FILE_NAME,SORT order by SORT";
                
                var list = FindList<CustomUploadEntity>(newSql.ToString());

                result.CustomUploadList = list;
                return result;
            }
        }

        /// <summary>
        /// Lists uploads whose FILE_TAG_NAME equals the argument, across all tasks, with each one's
        /// tag name taken from the setup table.
        /// </summary>
        public IEnumerable<CustomUploadEntity> GetMyApplyUpload(string fileTagName)
        {
            var builder = new StringBuilder();
            builder.Append(@"SELECT B.FILE_NAME FILE_TAG_NAME,A.UPLOAD_ID,A.TASK_ID,A.UPLOAD_FILE_ID,A.FILE_NAME,A.UPLOAD_FILE,A.FILE_TAG,A.CREATE_TIME,A.CREATE_STAFF_ID");
            builder.Append(" FROM OC_CUSTOM_UPLOAD A");
            builder.Append(" LEFT JOIN OC_SETUP_UPLOAD_FILE B ON A.UPLOAD_FILE_ID=B.UPLOAD_FILE_ID");
            builder.Append(" WHERE A.FILE_TAG_NAME=@FILE_TAG_NAME");
            builder.Append(" ORDER BY A.UPLOAD_FILE_ID ");
            return FindList<CustomUploadEntity>(builder.ToString(), new { FILE_TAG_NAME = fileTagName });
        }

        /// <summary>
        /// Pages through all non-deleted applications, newest APPLY_DATE first, and returns the
        /// pager HTML through the out parameter.
        /// </summary>
        public IEnumerable<CustomApplyEntity> GetPagedList(out string pager, string query, int index, int size, string keyword = "")
        {
            var builder = new StringBuilder();
            builder.Append("SELECT B.CATEGORY_NAME,A.CATEGORY_ID,A.TASK_ID,A.TASK_NO,A.PROJECT_NAME,A.APPLY_DATE,A.CLIENT_NO,A.CLIENT_NAME,A.ADDRESS,A.DATA_SOURCE,A.APPLY_STATUS,A.STATUS_DATE,A.STATUS_REASON");
            builder.Append(" FROM OC_CUSTOM_APPLY A");
            builder.Append(" LEFT JOIN OC_SETUP_CATEGORY B ON A.CATEGORY_ID=B.CATEGORY_ID");
            // "1=1" lets each optional clause start with AND whether or not another clause came
            // before it.
            builder.Append(" WHERE 1=1 AND A.IS_DEL=0 ");
            if (!keyword.IsEmpty())
            {
                // CHARINDEX>0 is a substring match on PROJECT_NAME; the KEYWORD parameter is
                // always sent and only used when this clause is added.
                builder.Append(" AND CHARINDEX(@KEYWORD,A.PROJECT_NAME)>0");
            }
            int totalCount;
            var data = GetPagedList<CustomApplyEntity>(out totalCount, index, size, builder.ToString(), "A.APPLY_DATE DESC", new { KEYWORD = keyword });
            // totalCount comes from the base GetPagedList and is what the pager markup is built
            // from.
            pager = PagingHelper.GetPagerHtml(totalCount, size, index, query);
            return data;
        }

        /// <summary>
        /// Like GetPagedList but limited to APPLY_STATUS 0; unless isIsSuper is set, it is also
        /// limited to the categories linked to staffId.
        /// </summary>
        public IEnumerable<CustomApplyEntity> GetMyPendingList(out string pager, string query, int index, int size,int staffId,Boolean isIsSuper, string keyword = "")
        {
            var builder = new StringBuilder();
            builder.Append("SELECT B.CATEGORY_NAME,A.CATEGORY_ID,A.TASK_ID,A.TASK_NO,A.PROJECT_NAME,A.APPLY_DATE,A.CLIENT_NO,A.CLIENT_NAME,A.ADDRESS,A.DATA_SOURCE,A.APPLY_STATUS,A.STATUS_DATE,A.STATUS_REASON");
            builder.Append(" FROM OC_CUSTOM_APPLY A");
            builder.Append(" LEFT JOIN OC_SETUP_CATEGORY B ON A.CATEGORY_ID=B.CATEGORY_ID");
            builder.Append(" WHERE 1=1 AND A.IS_DEL=0 AND A.APPLY_STATUS =0 ");
            if (!keyword.IsEmpty())
            {
                builder.Append(" AND CHARINDEX(@KEYWORD,A.PROJECT_NAME)>0");
            }
            if (!isIsSuper)
            {
                // The EXISTS check keeps only rows whose category is linked to this staff member
                // in V_STAFF_CATEGORY, and only when that staff row has IS_SUPER=0.
                builder.AppendFormat(" AND EXISTS(select 1 FROM V_STAFF_CATEGORY C,S_STAFF D WHERE C.STAFF_ID=D.STAFF_ID AND C.CATEGORY_ID=A.CATEGORY_ID AND C.STAFF_ID={0} AND D.IS_SUPER=0)", staffId);
            }
            int totalCount;
            var data = GetPagedList<CustomApplyEntity>(out totalCount, index, size, builder.ToString(), "A.APPLY_DATE DESC", new { KEYWORD = keyword });
            pager = PagingHelper.GetPagerHtml(totalCount, size, index, query);
            return data;
        }

        /// <summary>
        /// Lists applications whose STAFF_ID is the given staff member, the column that
        /// UpdateStatusReason writes, in any status.
        /// </summary>
        public IEnumerable<CustomApplyEntity> GetMyHandleList(out string pager, string query, int index, int size, int staffId, string keyword = "")
        {
            var builder = new StringBuilder();
            builder.Append("SELECT B.CATEGORY_NAME,A.CATEGORY_ID,A.TASK_ID,A.TASK_NO,A.PROJECT_NAME,A.APPLY_DATE,A.CLIENT_NO,A.CLIENT_NAME,A.ADDRESS,A.DATA_SOURCE,A.APPLY_STATUS,A.STATUS_DATE,A.STATUS_REASON");
            builder.Append(" FROM OC_CUSTOM_APPLY A");
            builder.Append(" LEFT JOIN OC_SETUP_CATEGORY B ON A.CATEGORY_ID=B.CATEGORY_ID");
            builder.Append(" WHERE 1=1 AND A.IS_DEL=0 ");
            // staffId is an int, so it is written into the SQL text directly rather than passed as
            // a parameter.
            builder.AppendFormat(" AND A.STAFF_ID={0}", staffId);
            if (!keyword.IsEmpty())
            {
                builder.Append(" AND CHARINDEX(@KEYWORD,A.PROJECT_NAME)>0");
            }
            int totalCount;
            var data = GetPagedList<CustomApplyEntity>(out totalCount, index, size, builder.ToString(), "A.APPLY_DATE DESC", new { KEYWORD = keyword });
            pager = PagingHelper.GetPagerHtml(totalCount, size, index, query);
            return data;
        }

        /// <summary>
        /// Returns every non-deleted application in status 0, 1 or 3 for one SOURCE_ID, newest
        /// first, without paging.
        /// </summary>
        public IEnumerable<CustomApplyEntity> GetMyApplyList(string sourceId,int categoryId)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT B.CATEGORY_NAME,A.CATEGORY_ID,A.TASK_ID,A.TASK_NO,A.APPLY_DATE,A.CLIENT_NO,A.CLIENT_NAME,A.ADDRESS,A.DATA_SOURCE,A.APPLY_STATUS,A.STATUS_DATE,A.STATUS_REASON");
            builder.Append(" FROM OC_CUSTOM_APPLY A");
            builder.Append(" LEFT JOIN OC_SETUP_CATEGORY B ON A.CATEGORY_ID=B.CATEGORY_ID");
            builder.Append(" WHERE A.APPLY_STATUS IN(0,1,3) AND A.IS_DEL=0 ");
            builder.Append(" AND A.SOURCE_ID=@SOURCE_ID");
            builder.Append(" ORDER BY A.APPLY_DATE DESC ");
            return FindList<CustomApplyEntity>(builder.ToString(), new { SOURCE_ID = sourceId });
        }

        /// <summary>
        /// Sets status 2, a value GetMyApplyList and GetLookFlagCount do not include, so the
        /// revoked application drops out of both.
        /// </summary>
        public void RevokeMyApply(string keyValue)
        {
            string strSql = @"UPDATE OC_CUSTOM_APPLY
                 SET APPLY_STATUS=2
                 WHERE TASK_ID=@TASK_ID";

            ExecuteBySql(strSql, new { TASK_ID = keyValue.ToGuid() });
        }
        /// <summary>
        /// Sets only APPLY_STATUS, leaving STATUS_DATE, STATUS_REASON and STAFF_ID as they were.
        /// </summary>
        public void UpdateStatus(Guid taskID,int status)
        {
            string strSql = @"UPDATE OC_CUSTOM_APPLY
                 SET APPLY_STATUS=@APPLY_STATUS
                 WHERE TASK_ID=@TASK_ID";

            ExecuteBySql(strSql, new { TASK_ID = taskID, APPLY_STATUS=status });
        }

        /// <summary>
        /// Writes the status together with its date, its reason and the staff member who set it;
        /// any other column on the entity is ignored.
        /// </summary>
        public void UpdateStatusReason(CustomApplyEntity entity)
        {
            string strSql = @"
                UPDATE OC_CUSTOM_APPLY 
                 SET APPLY_STATUS=@APPLY_STATUS,
                     STATUS_DATE=@STATUS_DATE,
                     STATUS_REASON=@STATUS_REASON,
                     STAFF_ID=@STAFF_ID
                WHERE TASK_ID=@TASK_ID";

            ExecuteBySql(strSql, new { TASK_ID=entity.TASK_ID,
                APPLY_STATUS=entity.APPLY_STATUS,
                STATUS_DATE=entity.STATUS_DATE,
                STATUS_REASON=entity.STATUS_REASON,
                STAFF_ID=entity.STAFF_ID});
        }

        /// <summary>
        /// Pending-approval page: APPLY_STATUS 0 and not deleted, with the same category
        /// restriction for non-super staff as GetMyPendingList; it selects more columns and filters
        /// on task number and title.
        /// </summary>
        public IEnumerable<CustomApplyEntity> GetPendingPagedList(out string pager, string query, int index, int size, int staffID, bool isIsSuper,string taskNo="", string title = "")
        {
            var builder = new StringBuilder();
            builder.Append("SELECT B.CATEGORY_NAME,A.CATEGORY_ID,A.TASK_ID,A.TASK_NO,A.PROJECT_NAME,A.APPLY_DATE,A.CLIENT_NO,A.CLIENT_NAME,A.ADDRESS,A.DATA_SOURCE,A.APPLY_STATUS,A.STATUS_DATE,A.STATUS_REASON");
            builder.Append(" ,A.TAX_NO,A.LADDER_NUM,A.NEW_TAX_NO,A.NEW_LADDER_NUM,A.REASON,A.APPLY_TYPE,A.REMARK2,A.REMARK3,A.REMARK4,A.REMARK5,A.REMARK6");
            builder.Append(" ,A.REPAIR_TYPE,A.REPORT_TYPE,A.CHECK_METER_TYPE");
            builder.Append(" FROM OC_CUSTOM_APPLY A");
            builder.Append(" LEFT JOIN OC_SETUP_CATEGORY B ON A.CATEGORY_ID=B.CATEGORY_ID");
            builder.Append(" WHERE A.APPLY_STATUS =0 AND A.IS_DEL=0 ");
            if (!isIsSuper)
            {
                builder.AppendFormat(" AND EXISTS(select 1 FROM V_STAFF_CATEGORY C,S_STAFF D WHERE C.STAFF_ID=D.STAFF_ID AND C.CATEGORY_ID=A.CATEGORY_ID AND C.STAFF_ID={0} AND D.IS_SUPER=0)", staffID);
            }
            if (!taskNo.IsEmpty())
            {
                // Both filters are substring matches, and when both are given a row must satisfy
                // both.
                builder.Append(" AND CHARINDEX(@TASK_NO,A.TASK_NO)>0");
            }
            if (!title.IsEmpty())
            {
                builder.Append(" AND CHARINDEX(@TITLE,A.PROJECT_NAME)>0");
            }
            int totalCount;
            var data = GetPagedList<CustomApplyEntity>(out totalCount, index, size, builder.ToString(), "A.APPLY_DATE DESC", new { TASK_NO = taskNo, TITLE = title });
            pager = PagingHelper.GetPagerHtml(totalCount, size, index, query);
            return data;
        }

        /// <summary>
        /// Pages through non-deleted applications in every status, restricted to staffID's
        /// categories unless isIsSuper is set.
        /// </summary>
        public IEnumerable<CustomApplyEntity> GetApplyPagedList(out string pager, string query, int index, int size, int staffID, bool isIsSuper, string keyword = "")
        {
            var builder = new StringBuilder();
            builder.Append("SELECT B.CATEGORY_NAME,A.CATEGORY_ID,A.TASK_ID,A.TASK_NO,A.PROJECT_NAME,A.APPLY_DATE,A.CLIENT_NO,A.CLIENT_NAME,A.ADDRESS,A.DATA_SOURCE,A.APPLY_STATUS,A.STATUS_DATE,A.STATUS_REASON");
            builder.Append(" FROM OC_CUSTOM_APPLY A");
            builder.Append(" LEFT JOIN OC_SETUP_CATEGORY B ON A.CATEGORY_ID=B.CATEGORY_ID");
            builder.Append(" WHERE 1=1 AND A.IS_DEL=0 ");
            if (!isIsSuper)
            {
                builder.AppendFormat(" AND (EXISTS(SELECT 1 FROM V_STAFF_CATEGORY c,S_STAFF d WHERE c.STAFF_ID=d.STAFF_ID AND c.CATEGORY_ID=a.CATEGORY_ID AND c.STAFF_ID={0} AND d.IS_SUPER=0))", staffID);
            }
            if (!keyword.IsEmpty())
            {
                builder.Append(" AND CHARINDEX(@KEYWORD,A.PROJECT_NAME)>0");
            }
            int totalCount;
            var data = GetPagedList<CustomApplyEntity>(out totalCount, index, size, builder.ToString(), "A.APPLY_DATE DESC", new { KEYWORD = keyword });
            pager = PagingHelper.GetPagerHtml(totalCount, size, index, query);
            return data;
        }

        /// <summary>
        /// Stores the IS_LOOK flag that GetLookFlagCount counts when it is 0.
        /// </summary>
        public void UpdateLookFlag(Guid taskID, int lookFlag)
        {
            string strSql = @"UPDATE OC_CUSTOM_APPLY
                 SET IS_LOOK=@IS_LOOK
                 WHERE TASK_ID=@TASK_ID";

            ExecuteBySql(strSql, new { TASK_ID = taskID, IS_LOOK = lookFlag });
        }

        /// <summary>
        /// Counts one source's applications that still have IS_LOOK=0, using the same status and
        /// deletion filter as GetMyApplyList, so the count matches the unseen rows of that list.
        /// </summary>
        public int GetLookFlagCount(string openId)
        {
            int returnValue = 0;
            using (var conn=this.Connection)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(" SELECT COUNT(1)  ");
                builder.Append(" FROM OC_CUSTOM_APPLY A");
                builder.Append(" WHERE A.APPLY_STATUS IN(0,1,3) AND A.IS_DEL=0 AND A.IS_LOOK=0 ");
                builder.Append(" AND A.SOURCE_ID=@SOURCE_ID");
                // COUNT always returns one row, so FirstOrDefault yields 0 rather than a missing
                // value when nothing matches.
                returnValue = conn.Query<int>(builder.ToString(), new { SOURCE_ID = openId }).FirstOrDefault();
            }
            return returnValue;
        }

        /// <summary>
        /// Queues one MS_TASKING row for each staff member linked to the category who has a MOBILE
        /// value, and none when no such staff exist.
        /// </summary>
        public void SendMsg(ShortMsgEntity entity)
        {
            string strSql = @"
                INSERT INTO MS_TASKING(SENDER_NO,SENDER_TIME,RECEIVER_NO,MSG_CLASS,MSG_CONTENT,CREATE_TIME)
                  SELECT @SENDER_NO,@SENDER_TIME,MOBILE,@MSG_CLASS,@MSG_CONTENT,GETDATE() FROM S_STAFF 
                    WHERE STAFF_ID IN(SELECT STAFF_ID FROM V_STAFF_CATEGORY WHERE CATEGORY_ID=@CATEGORY_ID)
                          AND MOBILE IS NOT NULL
                ";
            // SENDER_NO is filled from CATEGORY_ID, and CREATE_TIME comes from the database's
            // GETDATE().
            ExecuteBySql(strSql, new { SENDER_NO = entity.CATEGORY_ID,
                SENDER_TIME = entity.SENDER_TIME,
                MSG_CLASS = entity.MSG_CLASS,
                MSG_CONTENT = entity.MSG_CONTENT,
                CATEGORY_ID = entity.CATEGORY_ID });
        }

        /// <summary>
        /// Counts applications per category for one month, limited to the four category ids listed,
        /// and numbers the result rows in category order.
        /// </summary>
        public System.Data.DataTable GetReportList(string yyyyMM,string keyword = "")
        {
            // Single quotes are doubled so the value stays inside the SQL string literal it is
            // placed in below.
            string safeMonth = (yyyyMM ?? "").Replace("'", "''");
            // CONVERT style 126 with char(7) keeps the first seven characters, year, hyphen and
            // month, so the argument must have that form to match. The inner join drops categories
            // that have no setup row, and categories with no applications that month produce no
            // row.
            string sql = $@"SELECT ROW_NUMBER() OVER(ORDER BY a.CATEGORY_ID) ROW_NUM,a.CATEGORY_ID,b.CATEGORY_NAME,count(1) SUM_NUM FROM OC_CUSTOM_APPLY a,OC_SETUP_CATEGORY b 
                                where a.CATEGORY_ID=b.CATEGORY_ID 
                                    and a.CATEGORY_ID in(4001,4002,4003,5001) 
                                    and CONVERT(char(7), a.APPLY_DATE,126)='{safeMonth}'
                                group by a.CATEGORY_ID,b.CATEGORY_NAME
                                order by a.CATEGORY_ID";
            // The reader's rows are copied into a DataTable by the IDataReaderToDataTable
            // extension.
            IDataReader reader = ExecuteReader(sql.ToString(), null);
            return reader.IDataReaderToDataTable();
        }
    }
}
