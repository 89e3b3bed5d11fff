/*
 * End-to-end tests of application processing through the web site, using signed-in Browser
 * sessions for the admin and clerk accounts. Applications are created through CustomApplyService,
 * and their outcome is checked in three places: in the returned HTML, JSON or Excel, in the stored
 * application status, and in the WeChat messages queued for the applicant's open id. Posted forms
 * carry an anti-forgery token fetched from a page of the same session before the post.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using GaltaTix.DBProvider.SQLServer;
using GaltaTix.Entity;
using GaltaTix.Service;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using Xunit;

namespace GaltaTix.Tests
{
    /// <summary>
    /// Application processing on the running site; applications are made as the WeChat front end makes them, through the library.
    /// </summary>
    public class TaskManageWebTests
    {
        /// <summary>
        /// A single service instance is shared by the helper and by assertions that read
        /// applications back after web actions.
        /// </summary>
        readonly CustomApplyService applies = new CustomApplyService(new CustomApplyProvider());

        /// <summary>
        /// Commits an application with a fresh task id and a unique applicant open id. The address
        /// contains an ampersand so that tests can check HTML encoding.
        /// </summary>
        CustomApplyEntity Apply(int category, string projectName, string taskNo = null, DateTime? applyDate = null, string batchId = null)
        {
            var apply = new CustomApplyEntity
            {
                TASK_ID = Guid.NewGuid(), TASK_NO = taskNo ?? applies.GetTaskNo(), CATEGORY_ID = category, PROJECT_NAME = projectName,
                CLIENT_NAME = "赵六", ADDRESS = "东路5号A&B座", SOURCE_ID = "open" + TestDb.Tag(), APPLY_DATE = applyDate ?? DateTime.Now, STATUS_DATE = DateTime.Now, BATCH_ID = batchId,
            };
            // CommitApply reports success with errCode "1". The helper fails the test immediately
            // if it does not, so later failures are not blamed on setup.
            Assert.Equal("1", applies.CommitApply(apply).errCode);
            return apply;
        }

        /// <summary>
        /// Builds the form that the back and submit actions read. A null TASK_NO becomes an empty
        /// string because form values cannot be null, and APPLY_DATE is written with seconds.
        /// </summary>
        static Dictionary<string, string> Form(string token, CustomApplyEntity apply, string reason) => new Dictionary<string, string>
        {
            { "__RequestVerificationToken", token }, { "TASK_ID", apply.TASK_ID.ToString() }, { "TASK_NO", apply.TASK_NO ?? "" }, { "SOURCE_ID", apply.SOURCE_ID },
            { "CATEGORY_NAME", "过户" }, { "APPLY_DATE", apply.APPLY_DATE.ToString("yyyy-MM-dd HH:mm:ss") }, { "STATUS_REASON", reason },
        };

        /// <summary>
        /// Reads the messages that the configured WeChat API holds for one recipient, returned as a
        /// JSON array.
        /// </summary>
        static JArray WeChatMessages(string openId) => JArray.Parse(new Browser().Get(ConfigurationManager.AppSettings["WeChatApiUrl"] + "/messages?touser=" + openId));

        [Fact]
        public void WorklistsAndKeywordSearch()
        {
            string tag = TestDb.Tag();
            int category = TestDb.NewCategory("工单" + tag);
            // The category is assigned to staff id 2. The clerk assertions below expect the
            // clerk's pending list to show this category and not the other one.
            new StaffCategoryService(new StaffCategoryProvider()).SaveStaffCategory(category.ToString(), "2");
            var mine = Apply(category, "项目" + tag);
            var other = Apply(TestDb.NewCategory("别的" + tag), "别的项目" + tag);
            var admin = Browser.SignedIn("admin", "admin123");
            var clerk = Browser.SignedIn("clerk", "clerk123");

            Assert.Contains("/TaskManage/MyPendingList", admin.Get("/TaskManage/Index"));
            string all = admin.Get("/TaskManage/List?page=1&pageSize=1000");
            Assert.Contains(mine.TASK_NO, all);
            Assert.Contains(other.TASK_NO, all);
            // A keyword post filters the full list by project name, so only the other application
            // matches.
            string found = admin.Post("/TaskManage/List", new Dictionary<string, string> { { "__RequestVerificationToken", admin.Token("/TaskManage/List") }, { "keyword", "别的项目" + tag } }, false);
            Assert.Contains(other.TASK_NO, found);
            Assert.DoesNotContain(mine.TASK_NO, found);

            string pending = clerk.Get("/TaskManage/MyPendingList?page=1&pageSize=1000");
            Assert.Contains(mine.TASK_NO, pending);
            Assert.DoesNotContain(other.TASK_NO, pending);
            Assert.Contains(other.TASK_NO, admin.Get("/TaskManage/MyPendingList?page=1&pageSize=1000"));
            Assert.Contains(mine.TASK_NO, clerk.Post("/TaskManage/MyPendingList", new Dictionary<string, string> { { "__RequestVerificationToken", clerk.Token("/TaskManage/MyPendingList") }, { "keyword", "项目" + tag } }, false));
            // The clerk's handled list must not contain the application, because it is still
            // pending.
            Assert.DoesNotContain(mine.TASK_NO, clerk.Get("/TaskManage/MyHandleList"));
        }

        [Fact]
        public void DetailShowsTheFormFieldsAndGroupedUploads()
        {
            string tag = TestDb.Tag(), batch = "b" + tag;
            int category = TestDb.NewCategory("详情" + tag);
            var fields = new FormFileldService(new FormFileldProvider());
            fields.Insert(new FormFileldEntity { CATEGORY_ID = category, FIELD_TITLE = "户名", FIELD_NAME = "CLIENT_NAME", SORT = 1 });
            fields.Insert(new FormFileldEntity { CATEGORY_ID = category, FIELD_TITLE = "地址", FIELD_NAME = "ADDRESS", SORT = 2 });
            new UploadFileService(new UploadFileProvider()).Insert(new UploadFileEntity { CATEGORY_ID = category, FILE_NAME = "身份证" + tag, SORT = 1 });
            // This takes the slot just inserted as the highest id, which assumes no concurrent
            // insert happens between the two statements.
            int slot = TestDb.Scalar<int>("SELECT MAX(UPLOAD_FILE_ID) FROM OC_SETUP_UPLOAD_FILE");
            var uploads = new CustomUploadService(new CustomUploadProvider());
            uploads.InsertTempFile(new CustomUploadEntity { BATCH_ID = batch, UPLOAD_FILE_ID = slot, UPLOAD_FILE = "/uploadedFiles/front.jpg" });
            uploads.InsertTempFile(new CustomUploadEntity { BATCH_ID = batch, UPLOAD_FILE_ID = slot, UPLOAD_FILE = "/uploadedFiles/back.jpg" });
            var apply = Apply(category, "详情" + tag, batchId: batch);
            var admin = Browser.SignedIn("admin", "admin123");

            string detail = admin.Get($"/TaskManage/MyPending?taskId={apply.TASK_ID}&categoryId={category}&taskNo={apply.TASK_NO}");
            Assert.Contains("<h1>详情" + tag + "</h1>", detail);
            Assert.Contains("<tr><th>户名</th><td>赵六</td></tr>", detail);
            // The page is expected to HTML-encode the ampersand in the address.
            Assert.Contains("<tr><th>地址</th><td>东路5号A&amp;B座</td></tr>", detail);
            Assert.Contains("身份证" + tag, detail);
            // Both uploads from the batch are listed under the slot, with their paths
            // percent-encoded in the preview links.
            Assert.Contains("/TaskManage/PreviewImg?uploadFile=%2FuploadedFiles%2Ffront.jpg", detail);
            Assert.Contains("/TaskManage/PreviewImg?uploadFile=%2FuploadedFiles%2Fback.jpg", detail);
            Assert.Contains("<tr><th>申请编号</th><td>" + apply.TASK_NO + "</td></tr>", detail);
            Assert.Contains($"/TaskManage/BackTask?taskId={apply.TASK_ID}&amp;taskNo={apply.TASK_NO}&amp;sourceId={apply.SOURCE_ID}", detail);
            Assert.DoesNotContain("RevokeTask", admin.Get($"/TaskManage/MyPendingCheck?taskId={apply.TASK_ID}&categoryId={category}&projectName=x&showFlg=1"));
            // The preview page is expected to turn the relative path into an absolute image URL on
            // the site's host.
            Assert.Contains("src=\"http://127.0.0.1:8080/uploadedFiles/front.jpg\"", admin.Get("/TaskManage/PreviewImg?uploadFile=/uploadedFiles/front.jpg"));
            Assert.Contains("name=\"SOURCE_ID\" value=\"" + apply.SOURCE_ID + "\"", admin.Get("/TaskManage/CommitTask?taskId=" + apply.TASK_ID + "&sourceId=" + apply.SOURCE_ID));
        }

        [Fact]
        public void ReturningAndHandlingChangeTheStatusAndSendWeChatMessages()
        {
            string tag = TestDb.Tag();
            int plain = TestDb.NewCategory("退回" + tag), forwarded = TestDb.NewCategory("转发" + tag);
            var categories = new CategoryService(new CategoryProvider());
            var withApi = categories.FindEntity(forwarded);
            // Only the forwarded category gets an API URL. The submit action on it is expected to
            // call that API, while the back action on the plain category is not.
            withApi.API_URL = ConfigurationManager.AppSettings["BusinessApiUrl"];
            categories.Update(withApi);
            var returned = Apply(plain, "退回" + tag);
            var handled = Apply(forwarded, "转发" + tag);
            // Submission of this application is expected to be refused by the business API because
            // its task number is empty. The application must then stay at status 0 with no message
            // sent.
            var unnumbered = Apply(forwarded, "无编号" + tag, taskNo: "");
            var admin = Browser.SignedIn("admin", "admin123");
            string token = admin.Token("/TaskManage/BackTask");

            Assert.Equal("操作成功", (string)JObject.Parse(admin.Post("/TaskManage/BackForm", Form(token, returned, "资料不全")))["message"]);
            // Returning an application sets status 3 and queues one WeChat message using the
            // returned template, which names the category posted in the form.
            Assert.Equal(3, applies.FindEntity(returned.TASK_ID).APPLY_STATUS);
            var message = WeChatMessages(returned.SOURCE_ID).Single();
            Assert.Equal("TM-APPLY-RETURNED", (string)message["template_id"]);
            Assert.Equal("您申请的过户已退回", (string)message["data"]["first"]["value"]);
            Assert.Equal("已退回", (string)message["data"]["keyword3"]["value"]);

            Assert.Equal("提交成功", (string)JObject.Parse(admin.Post("/TaskManage/SubmitForm", Form(token, handled, "已办结")))["message"]);
            Assert.Equal(1, applies.FindEntity(handled.TASK_ID).APPLY_STATUS);
            Assert.Equal("TM-APPLY-DONE", (string)WeChatMessages(handled.SOURCE_ID).Single()["template_id"]);
            Assert.Contains(handled.TASK_NO, admin.Get("/TaskManage/MyHandleList"));

            // A failed API submission is expected to leave the status unchanged and send nothing.
            var refused = JObject.Parse(admin.Post("/TaskManage/SubmitForm", Form(token, unnumbered, "已办结")));
            Assert.Equal("提交API接口失败", (string)refused["message"]);
            Assert.Equal(0, applies.FindEntity(unnumbered.TASK_ID).APPLY_STATUS);
            Assert.Empty(WeChatMessages(unnumbered.SOURCE_ID));

            // Revoking with status 0 resets the handled application to pending.
            admin.Post("/TaskManage/RevokeTask", new Dictionary<string, string> { { "__RequestVerificationToken", token }, { "keyValue", handled.TASK_ID.ToString() }, { "status", "0" } });
            Assert.Equal(0, applies.FindEntity(handled.TASK_ID).APPLY_STATUS);
            admin.Post("/TaskManage/DeleteForm", new Dictionary<string, string> { { "__RequestVerificationToken", token }, { "keyValue", handled.TASK_ID.ToString() } });
            // Deletion only sets IS_DEL, so the application can still be read back.
            Assert.True(applies.FindEntity(handled.TASK_ID).IS_DEL);
        }

        [Fact]
        public void MonthlyReportAndItsExcelExport()
        {
            // Both report categories are inserted only if missing, so the fixed ids survive reruns
            // without causing duplicate-key errors.
            TestDb.Execute("INSERT INTO OC_SETUP_CATEGORY(CATEGORY_ID,CATEGORY_NAME) SELECT 4001,'抄表' WHERE NOT EXISTS(SELECT 1 FROM OC_SETUP_CATEGORY WHERE CATEGORY_ID=4001)");
            TestDb.Execute("INSERT INTO OC_SETUP_CATEGORY(CATEGORY_ID,CATEGORY_NAME) SELECT 4002,'维修' WHERE NOT EXISTS(SELECT 1 FROM OC_SETUP_CATEGORY WHERE CATEGORY_ID=4002)");
            // The applications are dated in a month far in the past, so that no other rows fall
            // into the reported month and the counts stay 1 and 2.
            var july = new DateTime(1998, 7, 15);
            Apply(4001, "r", applyDate: july);
            Apply(4002, "r", applyDate: july);
            Apply(4002, "r", applyDate: july.AddDays(1));
            var admin = Browser.SignedIn("admin", "admin123");

            string report = admin.Post("/TaskManage/ReportList", new Dictionary<string, string> { { "__RequestVerificationToken", admin.Token("/TaskManage/ReportList") }, { "SMonth", "1998-07" } }, false);
            // Report rows give a sequence number, the category name and the number of applications
            // in that month.
            Assert.Contains("<tr><td>1</td><td>抄表</td><td>1</td></tr>", report);
            Assert.Contains("<tr><td>2</td><td>维修</td><td>2</td></tr>", report);

            string contentType;
            byte[] excel = admin.Download("/TaskManage/ExportByProgress?SMonth=1998-07", out contentType);
            Assert.Equal("application/vnd.ms-excel", contentType);
            var sheet = new HSSFWorkbook(new MemoryStream(excel)).GetSheetAt(0);
            Assert.Equal("1998年07月统计", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal(new[] { "序号", "当前栏目", "总数" }, sheet.GetRow(1).Cells.Select(c => c.StringCellValue));
            Assert.Equal("维修", sheet.GetRow(3).GetCell(1).StringCellValue);
            Assert.Equal(2, sheet.GetRow(3).GetCell(2).NumericCellValue);
            // Row 0 is the title, row 1 the headers and rows 2 to 3 the two categories, so the
            // zero-based LastRowNum is 3.
            Assert.Equal(3, sheet.LastRowNum);
        }
    }
}
