/*
 * Exercises CustomApplyService with the SQL Server provider against the test database. It covers
 * the citizen's side (commit, read, revoke) and the staff side (pending, handled and paged lists
 * limited by category rights), plus soft deletes, a rolled-back commit, SMS queueing and the
 * monthly report. The Commit helper builds a filled application with a new Guid and task number
 * and requires CommitApply to answer errCode "1". Tests then read results back through the service
 * or TestDb queries.
 */
using System;
using System.Data;
using System.Linq;
using GaltaTix.DBProvider.SQLServer;
using GaltaTix.Entity;
using GaltaTix.Service;
using Xunit;

namespace GaltaTix.Tests
{
    public class CustomApplyServiceTests
    {
        readonly CustomApplyService service = new CustomApplyService(new CustomApplyProvider());

        /// <summary>
        /// applyDate defaults to now and batchId to a new Guid in N form. Uploads are therefore
        /// attached only when a test passes a batch it has seeded.
        /// </summary>
        CustomApplyEntity Commit(int categoryId, string sourceId, string projectName, DateTime? applyDate = null, string batchId = null)
        {
            var apply = new CustomApplyEntity
            {
                TASK_ID = Guid.NewGuid(), TASK_NO = service.GetTaskNo(), CATEGORY_ID = categoryId, PROJECT_NAME = projectName,
                APPLY_DATE = applyDate ?? DateTime.Now, STATUS_DATE = DateTime.Now, CLIENT_NO = 1001, CLIENT_NAME = "张三",
                SOURCE_ID = sourceId, DATA_SOURCE = "WECHAT", BATCH_ID = batchId ?? Guid.NewGuid().ToString("N"),
            };
            Assert.Equal("1", service.CommitApply(apply).errCode);
            return apply;
        }

        [Fact]
        public void CitizenCommitsReadsAndRevokesAnApplication()
        {
            string tag = TestDb.Tag(), openId = "open" + tag, batch = "batch" + tag;
            int category = TestDb.NewCategory("报装" + tag);
            TestDb.Execute("INSERT INTO OC_SETUP_UPLOAD_FILE(CATEGORY_ID,FILE_NAME,SORT) VALUES(@category,'房产证',1)", new { category });
            int slot = TestDb.Scalar<int>("SELECT MAX(UPLOAD_FILE_ID) FROM OC_SETUP_UPLOAD_FILE");
            // Both uploads share the batch and the slot just inserted, found as the highest
            // UPLOAD_FILE_ID. Committing with this batch should attach both uploads to the new
            // task.
            TestDb.Execute("INSERT INTO OC_CUSTOM_UPLOAD(UPLOAD_FILE_ID,BATCH_ID,FILE_NAME,UPLOAD_FILE,FILE_TAG_NAME) VALUES(@slot,@batch,'a.jpg','/up/a.jpg',@tag),(@slot,@batch,'b.jpg','/up/b.jpg',@tag)", new { slot, batch, tag });

            var apply = Commit(category, openId, "报装" + tag, batchId: batch);
            Assert.StartsWith("SQ-", apply.TASK_NO);
            // Task numbers start with "SQ-", and a number drawn after the commit differs from the
            // committed one.
            Assert.NotEqual(apply.TASK_NO, service.GetTaskNo());

            var mine = Assert.Single(service.GetMyApplyList(openId, category));
            Assert.Equal("报装" + tag, mine.CATEGORY_NAME);
            var detail = service.GetMyApplyEntity(apply.TASK_ID.ToString());
            Assert.Equal(apply.TASK_NO, detail.TASK_NO);
            Assert.All(detail.CustomUploadList, u => Assert.Equal(apply.TASK_ID, u.TASK_ID));
            // FILE_TAG_NAME was seeded as the tag but reads back as the slot's FILE_NAME, 房产证.
            Assert.Equal("房产证", detail.CustomUploadList.First().FILE_TAG_NAME);
            // The details view groups the two uploads of one slot into a single entry whose
            // UPLOAD_FILE joins both paths with commas. The paths are compared after sorting.
            var grouped = Assert.Single(service.GetMyApplyDetailsEntity(apply.TASK_ID.ToString()).CustomUploadList);
            Assert.Equal(new[] { "/up/a.jpg", "/up/b.jpg" }, grouped.UPLOAD_FILE.Split(',').OrderBy(f => f));
            Assert.Equal(2, service.GetMyApplyUpload(tag).Count());
            Assert.Equal("张三", service.GetFieldValue(apply.TASK_ID.ToString(), "CLIENT_NAME"));

            // A new application counts as unread for its openId. UpdateLookFlag with 1 clears it
            // and 0 sets it back, so it is the revoke below that brings the count to 0.
            Assert.Equal(1, service.GetLookFlagCount(openId));
            service.UpdateLookFlag(apply.TASK_ID, 1);
            Assert.Equal(0, service.GetLookFlagCount(openId));
            service.UpdateLookFlag(apply.TASK_ID, 0);

            // Revoking sets APPLY_STATUS to 2 and hides the application from the citizen's list
            // and unread count. UpdateStatus then overwrites the status directly, here with -1.
            service.RevokeMyApply(apply.TASK_ID.ToString());
            Assert.Empty(service.GetMyApplyList(openId, category));
            Assert.Equal(0, service.GetLookFlagCount(openId));
            Assert.Equal(2, service.FindEntity(apply.TASK_ID).APPLY_STATUS);
            service.UpdateStatus(apply.TASK_ID, -1);
            Assert.Equal(-1, service.FindEntity(apply.TASK_ID).APPLY_STATUS);

            Assert.Null(service.GetMyApplyEntity(Guid.NewGuid().ToString()));
            Assert.Null(service.GetMyApplyDetailsEntity(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void InsertUpdateAndDelete()
        {
            string openId = "open" + TestDb.Tag();
            // Insert is given no TASK_ID, so the stored id is looked up by the tagged SOURCE_ID.
            service.Insert(new CustomApplyEntity { APPLY_DATE = DateTime.Now, STATUS_DATE = DateTime.Now, CLIENT_NAME = "李四", SOURCE_ID = openId });
            Guid id = TestDb.Scalar<Guid>("SELECT TASK_ID FROM OC_CUSTOM_APPLY WHERE SOURCE_ID=@openId", new { openId });
            var apply = service.FindEntity(id);
            apply.CLIENT_NAME = "王五";
            service.Update(apply);
            // FindEntity also accepts the id as an upper-case string.
            Assert.Equal("王五", service.FindEntity(id.ToString().ToUpperInvariant()).CLIENT_NAME);
            Assert.Single(service.GetMyApplyList(openId, 0));
            // Delete is soft: the row leaves the citizen's list, but FindEntity still returns it
            // with IS_DEL set.
            service.Delete(id);
            Assert.Empty(service.GetMyApplyList(openId, 0));
            Assert.True(service.FindEntity(id).IS_DEL);
        }

        [Fact]
        public void CommitThatFailsRollsBackAndAnswersMinus99()
        {
            string tag = TestDb.Tag(), batch = "batch" + tag;
            var first = Commit(0, "open" + tag, "重复" + tag);
            TestDb.Execute("INSERT INTO OC_CUSTOM_UPLOAD(BATCH_ID,UPLOAD_FILE) VALUES(@batch,'/up/c.jpg')", new { batch });
            // The second commit reuses the first task's TASK_ID, so its insert fails. CommitApply
            // must answer "-99" with a message and roll back, leaving the batch's upload without a
            // TASK_ID.
            var again = new CustomApplyEntity { TASK_ID = first.TASK_ID, APPLY_DATE = DateTime.Now, STATUS_DATE = DateTime.Now, BATCH_ID = batch };

            var result = service.CommitApply(again);

            Assert.Equal("-99", result.errCode);
            Assert.False(string.IsNullOrEmpty(result.errMsg));
            Assert.Null(TestDb.Scalar<Guid?>("SELECT TASK_ID FROM OC_CUSTOM_UPLOAD WHERE BATCH_ID=@batch", new { batch }));
        }

        [Fact]
        public void StaffListsFollowCategoryRightsAndStatus()
        {
            string tag = TestDb.Tag();
            int mine = TestDb.NewCategory("我的" + tag), other = TestDb.NewCategory("别人" + tag);
            int staff = TestDb.NewStaff("staff" + tag), super = TestDb.NewStaff("super" + tag, true);
            // Only staff is granted the category mine. super, though created as a super user, is
            // granted none.
            new StaffCategoryService(new StaffCategoryProvider()).SaveStaffCategory(mine.ToString(), staff.ToString());
            var inMine = Commit(mine, "open" + tag, "项目" + tag);
            var inOther = Commit(other, "open" + tag, "项目" + tag);
            string pager;

            // A plain staff member sees only applications in granted categories. With the flag
            // true, super sees both. With false, super, having no granted category, sees none.
            Assert.Equal(new[] { inMine.TASK_ID }, service.GetMyPendingList(out pager, "", staff, false, tag).Select(a => a.TASK_ID));
            Assert.Equal(2, service.GetMyPendingList(out pager, "", super, true, tag).Count());
            Assert.Empty(service.GetMyPendingList(out pager, "", super, false, tag));
            Assert.Equal(new[] { inMine.TASK_ID }, service.GetApplyPagedList(out pager, "", 1, 10, staff, false, tag).Select(a => a.TASK_ID));
            Assert.Equal(2, service.GetApplyPagedList(out pager, "", 1, 10, super, true, tag).Count());
            // No keyword is given, so the whole database is searched. Page size 1000 lets the test
            // check containment rather than exact rows.
            var pending = service.GetPendingPagedList(out pager, "", 1, 1000, staff, false).Select(a => a.TASK_ID).ToList();
            Assert.Contains(inMine.TASK_ID, pending);
            Assert.DoesNotContain(inOther.TASK_ID, pending);
            Assert.Equal(2, service.GetPagedList(out pager, "", tag).Count());

            inMine.APPLY_STATUS = 1;
            inMine.STATUS_REASON = "已办结";
            inMine.STAFF_ID = staff;
            // Status 1 with a reason and staff id moves the application from that staff member's
            // pending list to the handled list.
            service.UpdateStatusReason(inMine);
            Assert.Empty(service.GetMyPendingList(out pager, "", staff, false, tag));
            Assert.Equal("已办结", service.GetMyHandleList(out pager, "", staff, tag).Single().STATUS_REASON);
            service.UpdateStatus(inOther.TASK_ID, 3);
            Assert.Equal(3, service.FindEntity(inOther.TASK_ID).APPLY_STATUS);
        }

        [Fact]
        public void PagingAndKeywordFilters()
        {
            string tag = TestDb.Tag();
            int super = TestDb.NewStaff("super" + tag, true);
            // Twelve tagged applications are dated a minute apart going back. The "别的" one matches
            // the tag but not the "分页" keyword.
            for (int i = 0; i < 12; i++) Commit(0, "open" + tag, "分页" + tag, DateTime.Now.AddMinutes(-i));
            Commit(0, "open" + tag, "别的" + tag);
            string pager;

            // Page 2 of size 5 over 12 rows holds 5 rows, and 12/5 rounds up to 3 pages, so the
            // pager reads "共12条 第2/3页" and links to page 3.
            Assert.Equal(5, service.GetApplyPagedList(out pager, "&keyword=" + tag, 2, 5, super, true, "分页" + tag).Count());
            Assert.Contains("共12条 第2/3页", pager);
            Assert.Contains("?page=3&amp;pageSize=5&amp;keyword=" + tag, pager);
            // Page 3 holds the remaining 12 - 10 = 2 rows.
            Assert.Equal(2, service.GetApplyPagedList(out pager, "", 3, 5, super, true, "分页" + tag).Count());
            Assert.Equal(13, service.GetApplyPagedList(out pager, "", 1, 20, super, true, tag).Count());
            // GetPagedList uses a fixed page size of 10, so it returns 10 of the 13 rows that
            // match the tag.
            Assert.Equal(10, service.GetPagedList(out pager, "", tag).Count());
            Assert.Contains("共13条", pager);
        }

        [Fact]
        public void SendMsgQueuesOneMessagePerStaffWithMobile()
        {
            string tag = TestDb.Tag();
            int category = TestDb.NewCategory("短信" + tag);
            int withMobile = TestDb.NewStaff("m" + tag, mobile: "13800000000"), without = TestDb.NewStaff("n" + tag);
            // Both staff members are granted the category, but only one has a mobile number.
            // Exactly one row is expected in MS_TASKING, addressed to that number, with SENDER_NO
            // set to the category id.
            new StaffCategoryService(new StaffCategoryProvider()).SaveStaffCategory(category.ToString(), withMobile + "," + without);

            service.SendMsg(new ShortMsgEntity { CATEGORY_ID = category, SENDER_TIME = DateTime.Now, MSG_CLASS = "APPLY", MSG_CONTENT = "新申请" + tag });

            var sent = TestDb.Scalar<ShortMsgEntity>("SELECT SENDER_NO,RECEIVER_NO,MSG_CONTENT,CREATE_TIME FROM MS_TASKING WHERE MSG_CONTENT=@content", new { content = "新申请" + tag });
            Assert.Equal("13800000000", sent.RECEIVER_NO);
            Assert.Equal(category.ToString(), sent.SENDER_NO);
            Assert.True((DateTime.Now - sent.CREATE_TIME).Duration() < TimeSpan.FromMinutes(5));
            Assert.Equal(1, TestDb.Scalar<int>("SELECT COUNT(1) FROM MS_TASKING WHERE MSG_CONTENT=@content", new { content = "新申请" + tag }));
        }

        [Fact]
        public void MonthlyReportCountsTheMonthPerListedCategory()
        {
            int unlisted = TestDb.NewCategory("其他" + TestDb.Tag());
            // The fixed ids 4001 and 4002 are inserted only when missing, so repeated runs reuse
            // them. The report lists these categories, and the unlisted category is left out
            // although it has an application in May.
            TestDb.Execute("INSERT INTO OC_SETUP_CATEGORY(CATEGORY_ID,CATEGORY_NAME) SELECT 4001,'抄表' WHERE NOT EXISTS(SELECT 1 FROM OC_SETUP_CATEGORY WHERE CATEGORY_ID=4001)");
            TestDb.Execute("INSERT INTO OC_SETUP_CATEGORY(CATEGORY_ID,CATEGORY_NAME) SELECT 4002,'维修' WHERE NOT EXISTS(SELECT 1 FROM OC_SETUP_CATEGORY WHERE CATEGORY_ID=4002)");
            // may is 23:00 on 31 May 1999. Category 4001 has that date and one 30 days earlier (1
            // May 23:00), so it counts 2. Category 4002 has that date and one on 1 June, so it
            // counts 1.
            var may = new DateTime(1999, 5, 31, 23, 0, 0);
            Commit(4001, "r", "r", may);
            Commit(4001, "r", "r", may.AddDays(-30));
            Commit(4002, "r", "r", may);
            Commit(4002, "r", "r", may.AddDays(1));
            Commit(unlisted, "r", "r", may);

            DataTable report = service.GetReportList("1999-05");

            Assert.Equal(2, report.Rows.Count);
            // Each row holds a sequence number, the category id, its name and the count.
            Assert.Equal(new object[] { 1L, 4001L, "抄表", 2L }, report.Rows[0].ItemArray.Select(Normalize));
            Assert.Equal(new object[] { 2L, 4002L, "维修", 1L }, report.Rows[1].ItemArray.Select(Normalize));
            // The month must be written as yyyy-MM, so "199905" gives no rows.
            Assert.Empty(service.GetReportList("199905").Rows);
        }

        /// <summary>
        /// Integer columns may come back as int or long, so both are widened to long before
        /// comparison.
        /// </summary>
        static object Normalize(object value) => value is int || value is long ? (object)Convert.ToInt64(value) : value;
    }
}
