/*
 * Reads and writes rows of OC_CUSTOM_UPLOAD with Dapper over the SQLServerProvider helpers.
 * Uploads made before an application exists go in through InsertTempFile with only a batch id. The
 * returned UPLOAD_ID lets the caller remove one again through the batch-checked Delete.
 * CloneAsUpload seeds a new batch from an earlier task's files. Insert and Update write TASK_ID
 * directly, and GetPagedList pages the whole table by newest CREATE_TIME with an optional
 * file-name filter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using GaltaTix.Entity;
using MiveNex.Util;

namespace GaltaTix.DBProvider.SQLServer
{
    /// <summary>
    /// 客户上传资料表(OC_CUSTOM_UPLOAD)数据操作提供者。申请提交前的上传只有批次号(BATCH_ID),
    /// CustomApplyProvider.CommitApply 提交时再按批次号写上申请ID(TASK_ID)。
    /// </summary>
    public class CustomUploadProvider : SQLServerProvider, ICustomUploadProvider
    {
        public void Insert(CustomUploadEntity entity)
        {
            // CREATE_TIME comes from the entity here, whereas InsertTempFile and CloneAsUpload
            // stamp GETDATE() on the server.
            var strSql = @"INSERT INTO OC_CUSTOM_UPLOAD(TASK_ID,UPLOAD_FILE_ID,BATCH_ID,FILE_NAME,UPLOAD_FILE,FILE_TAG,FILE_TAG_NAME,CREATE_TIME,CREATE_STAFF_ID)
                 VALUES(@TASK_ID,@UPLOAD_FILE_ID,@BATCH_ID,@FILE_NAME,@UPLOAD_FILE,@FILE_TAG,@FILE_TAG_NAME,@CREATE_TIME,@CREATE_STAFF_ID)";
            ExecuteBySql(strSql, entity);
        }

        public void Update(CustomUploadEntity entity)
        {
            // Every column but UPLOAD_ID and CREATE_TIME is rewritten, so the original creation
            // time is kept.
            var strSql = @"UPDATE OC_CUSTOM_UPLOAD SET TASK_ID=@TASK_ID,UPLOAD_FILE_ID=@UPLOAD_FILE_ID,BATCH_ID=@BATCH_ID,FILE_NAME=@FILE_NAME,UPLOAD_FILE=@UPLOAD_FILE,FILE_TAG=@FILE_TAG,FILE_TAG_NAME=@FILE_TAG_NAME,CREATE_STAFF_ID=@CREATE_STAFF_ID
                 WHERE UPLOAD_ID=@UPLOAD_ID";
            ExecuteBySql(strSql, entity);
        }

        /// <summary>
        /// 保存批次中的一个临时上传(尚无申请ID),返回新的UPLOAD_ID
        /// </summary>
        public int InsertTempFile(CustomUploadEntity entity)
        {
            // TASK_ID is left out of the column list. SCOPE_IDENTITY() gives the identity made by
            // this INSERT in the same batch, and the CAST to INT lets Dapper read it as an int
            // instead of a decimal.
            var strSql = @"INSERT INTO OC_CUSTOM_UPLOAD(UPLOAD_FILE_ID,BATCH_ID,FILE_NAME,UPLOAD_FILE,FILE_TAG,FILE_TAG_NAME,CREATE_TIME,CREATE_STAFF_ID)
                 VALUES(@UPLOAD_FILE_ID,@BATCH_ID,@FILE_NAME,@UPLOAD_FILE,@FILE_TAG,@FILE_TAG_NAME,GETDATE(),@CREATE_STAFF_ID);
                 SELECT CAST(SCOPE_IDENTITY() AS INT)";
            int uploadId = 0;
            // The trailing SELECT always yields exactly one row, so First() picks up the new id.
            E(con => uploadId = con.Query<int>(strSql, entity).First());
            return uploadId;
        }

        public void Delete(object keyValue)
        {
            var strSql = @"DELETE FROM OC_CUSTOM_UPLOAD
                 WHERE UPLOAD_ID=@UPLOAD_ID";
            ExecuteBySql(strSql, new { UPLOAD_ID = keyValue.ToInt() });
        }

        /// <summary>
        /// 只删除属于该批次的上传
        /// </summary>
        public void Delete(int UPLOAD_ID, string batchID)
        {
            // Both conditions must hold, so an id from another batch deletes nothing; UPLOAD_ID 42
            // passed with batch B1 leaves the row alone when its BATCH_ID is B2.
            var strSql = @"DELETE FROM OC_CUSTOM_UPLOAD
                 WHERE UPLOAD_ID=@UPLOAD_ID AND BATCH_ID=@BATCH_ID";
            ExecuteBySql(strSql, new { UPLOAD_ID, BATCH_ID = batchID });
        }

        public CustomUploadEntity FindEntity(object keyValue)
        {
            var strSql = @"SELECT UPLOAD_ID,TASK_ID,UPLOAD_FILE_ID,BATCH_ID,FILE_NAME,UPLOAD_FILE,FILE_TAG,FILE_TAG_NAME,CREATE_TIME,CREATE_STAFF_ID
                 FROM OC_CUSTOM_UPLOAD
                 WHERE UPLOAD_ID=@UPLOAD_ID";
            CustomUploadEntity result = null;
            // result stays null when no row has this UPLOAD_ID.
            Q(con => result = con.Query<CustomUploadEntity>(strSql, new { UPLOAD_ID = keyValue.ToInt() }).FirstOrDefault());
            return result;
        }

        public IEnumerable<CustomUploadEntity> GetPagedList(out string pager, string query, int index, int size, string keyword = "")
        {
            var sb = new StringBuilder();
            sb.Append("SELECT UPLOAD_ID,TASK_ID,UPLOAD_FILE_ID,BATCH_ID,FILE_NAME,UPLOAD_FILE,FILE_TAG,FILE_TAG_NAME,CREATE_TIME,CREATE_STAFF_ID");
            sb.Append(" FROM OC_CUSTOM_UPLOAD");
            sb.Append(" WHERE 1=1");
            if (!keyword.IsEmpty())
            {
                // Substring match on the file name. With an empty keyword the clause is skipped
                // and every row is paged.
                sb.Append(" AND FILE_NAME LIKE '%'+@KEYWORD+'%'");
            }
            int recordCount;
            var data = GetPagedList<CustomUploadEntity>(out recordCount, index, size, sb.ToString(), "CREATE_TIME DESC", new { KEYWORD = keyword });
            pager = PagingHelper.GetPagerHtml(recordCount, size, index, query);
            return data;
        }

        /// <summary>
        /// 重新申请时,把申请taskID的上传复制到新批次batchId,返回这些副本
        /// </summary>
        public IEnumerable<CustomUploadEntity> CloneAsUpload(string taskID, string batchId)
        {
            // Copies every row of the task regardless of its old batch. Each copy gets the new
            // BATCH_ID, a fresh CREATE_TIME and no TASK_ID, while UPLOAD_FILE_ID, the file data
            // and the tags carry over.
            var strSql = @"INSERT INTO OC_CUSTOM_UPLOAD(UPLOAD_FILE_ID,BATCH_ID,FILE_NAME,UPLOAD_FILE,FILE_TAG,FILE_TAG_NAME,CREATE_TIME,CREATE_STAFF_ID)
                 SELECT UPLOAD_FILE_ID,@BATCH_ID,FILE_NAME,UPLOAD_FILE,FILE_TAG,FILE_TAG_NAME,GETDATE(),CREATE_STAFF_ID
                 FROM OC_CUSTOM_UPLOAD
                 WHERE TASK_ID=@TASK_ID";
            ExecuteBySql(strSql, new { TASK_ID = taskID.ToGuid(), BATCH_ID = batchId });
            // Reads back by batch rather than by the new ids, so every row of that batch with a
            // NULL TASK_ID is returned. If the batch already held 1 such temp upload and 3 rows
            // were copied in, 4 rows come back, ordered by UPLOAD_FILE_ID.
            var listSql = @"SELECT UPLOAD_ID,TASK_ID,UPLOAD_FILE_ID,BATCH_ID,FILE_NAME,UPLOAD_FILE,FILE_TAG,FILE_TAG_NAME,CREATE_TIME,CREATE_STAFF_ID
                 FROM OC_CUSTOM_UPLOAD
                 WHERE BATCH_ID=@BATCH_ID AND TASK_ID IS NULL
                 ORDER BY UPLOAD_FILE_ID";
            return FindList<CustomUploadEntity>(listSql, new { BATCH_ID = batchId });
        }
    }
}
