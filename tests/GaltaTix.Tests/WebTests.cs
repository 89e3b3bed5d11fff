/*
 * Drives the staff web site over HTTP through Browser clients signed in as admin or clerk. The
 * tests cover sign-in and sign-out checked against the sign-on service's ticket check, pages
 * refused by menu privilege, and category create, edit, search and delete read back through the
 * tree JSON. They also cover a category's staff links, menu data per privilege, and file upload.
 * Form posts carry an anti-forgery token read from a form page. Names are tagged with TestDb.Tag,
 * and some rows are seeded through TestDb before the web calls use them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GaltaTix.Tests
{
    /// <summary>
    /// The staff site over HTTP, signed in through the sign-on stand-in with the accounts of its users file:
    /// admin (staff 1, super) and clerk (staff 2, privileges STAFF_CATEGORY, TASK and REPORT but not CATEGORY).
    /// </summary>
    public class WebTests
    {
        [Fact]
        public void SignInAndSignOut()
        {
            var browser = new Browser();
            Assert.Contains("统一登录", browser.Get("/Login/Index"));
            Assert.StartsWith(Browser.Sso + "/Login/Index?service=", browser.Location.ToString());

            string page = browser.SignIn("admin", "admin123");
            Assert.Contains("<span id=\"userName\">系统管理员</span>", page);
            // The ticket is taken from the query of the address reached after sign-in. The same
            // ticket is checked again after sign-out, where the answered type changes from 1 to 3.
            string ticket = Regex.Match(browser.Location.Query, "ticket=(\\w+)").Groups[1].Value;
            Assert.Equal(1, (int)JObject.Parse(browser.Get(Browser.Sso + "/Ticket/Check?ticket=" + ticket))["type"]);

            // Sign-out posts an empty form. Afterwards the login page is served again instead of
            // the signed-in page.
            Assert.Equal("退出系统", (string)JObject.Parse(browser.Post("/Login/OutLogin", new Dictionary<string, string>()))["message"]);
            Assert.Contains("统一登录", browser.Get("/Login/Index"));
            Assert.Equal(3, (int)JObject.Parse(browser.Get(Browser.Sso + "/Ticket/Check?ticket=" + ticket))["type"]);
        }

        [Fact]
        public void PagesNeedTheirMenuPrivilege()
        {
            var clerk = Browser.SignedIn("clerk", "clerk123");
            var admin = Browser.SignedIn("admin", "admin123");
            const string refused = "很抱歉！您的权限不足，访问被拒绝！";

            // The clerk lacks CATEGORY, so the explicit Index path and the bare controller path
            // both give the refusal text. The StaffCategory page, whose privilege the clerk holds,
            // renders.
            Assert.Contains(refused, clerk.Get("/Category/Index"));
            Assert.Contains(refused, clerk.Get("/Category"));
            Assert.Contains("<h1>栏目人员</h1>", clerk.Get("/StaffCategory/Index"));
            Assert.Contains("<h1>业务栏目</h1>", admin.Get("/Category/Index"));
        }

        [Fact]
        public void CategoriesAreCreatedEditedShownAsATreeAndDeleted()
        {
            var admin = Browser.SignedIn("admin", "admin123");
            // The tag keeps this run's category names unique, since Node needs exactly one
            // top-level node with a given text.
            string tag = TestDb.Tag();
            Assert.Contains("<option value=\"0\">(顶级栏目)</option>", admin.Get("/Category/Form"));
            Assert.Contains("GetTreeJson", admin.Get("/Category/List"));
            Assert.Contains("<h1>选择图标</h1>", admin.Get("/Category/SelectIcon"));
            // One token read from the form page serves every later post in this test, including
            // the keyword search and the delete.
            string token = admin.Token("/Category/Form");
            var submit = new Dictionary<string, string> { { "__RequestVerificationToken", token }, { "keyValue", "" }, { "CATEGORY_NAME", "报修" + tag }, { "PCATEGORY_ID", "0" }, { "SORT", "3" }, { "IS_APP_SHOW", "true" } };

            Assert.Equal("操作成功", (string)JObject.Parse(admin.Post("/Category/SubmitForm", submit))["message"]);
            // The tree is fetched again after the insert, and the parent's id taken from it
            // becomes PCATEGORY_ID. The second submit, still with an empty keyValue, therefore
            // creates a child.
            var parent = Node(JArray.Parse(admin.Get("/Category/GetTreeJson", true)), "报修" + tag);
            submit["CATEGORY_NAME"] = "漏水" + tag;
            submit["PCATEGORY_ID"] = (string)parent["id"];
            admin.Post("/Category/SubmitForm", submit);
            // Single fails unless the parent has exactly one child node.
            var child = Node(JArray.Parse(admin.Get("/Category/GetTreeJson", true)), "报修" + tag)["ChildNodes"].Single();
            Assert.Equal("漏水" + tag, (string)child["text"]);

            // Setting keyValue to the child's id turns the next submit into an edit. IS_APP_SHOW
            // stays as set for the first submit, and the saved record is expected to keep it
            // alongside the new TEMPLET_HTML.
            submit["keyValue"] = (string)child["id"];
            submit["CATEGORY_NAME"] = "爆管" + tag;
            submit["TEMPLET_HTML"] = "<p>模板</p>";
            admin.Post("/Category/SubmitForm", submit);
            var saved = JObject.Parse(admin.Get("/Category/GetFormJson?keyValue=" + child["id"], true));
            Assert.Equal("爆管" + tag, (string)saved["CATEGORY_NAME"]);
            Assert.True((bool)saved["IS_APP_SHOW"]);
            Assert.Equal("<p>模板</p>", (string)saved["TEMPLET_HTML"]);
            // The keyword search lists the renamed child but not its parent, whose name doesn't
            // contain the keyword.
            string found = admin.Post("/Category/Index", new Dictionary<string, string> { { "__RequestVerificationToken", token }, { "keyword", "爆管" + tag } }, false);
            Assert.Contains("<td>爆管" + tag + "</td>", found);
            Assert.DoesNotContain("<td>报修" + tag + "</td>", found);
            Assert.Contains("爆管" + tag, admin.Get("/Category/Index?page=1&pageSize=1000"));

            Assert.Equal("删除成功", (string)JObject.Parse(admin.Post("/Category/DeleteForm", new Dictionary<string, string> { { "__RequestVerificationToken", token }, { "keyValue", (string)child["id"] } }))["message"]);
            // After the child is deleted, the parent is still in the tree with an empty ChildNodes
            // array. The parent row itself is left in the database.
            Assert.Empty(Node(JArray.Parse(admin.Get("/Category/GetTreeJson", true)), "报修" + tag)["ChildNodes"]);
        }

        [Fact]
        public void StaffOfACategory()
        {
            var admin = Browser.SignedIn("admin", "admin123");
            // The category is written through CategoryService rather than the web form, so its id
            // is known at once.
            int category = TestDb.NewCategory("人员" + TestDb.Tag());
            string token = admin.Token("/StaffCategory/Form?keyValue=" + category);
            // staffs is a comma-separated list of staff ids, here admin (1) and clerk (2).
            var save = new Dictionary<string, string> { { "__RequestVerificationToken", token }, { "keyValue", category.ToString() }, { "staffs", "1,2" } };

            Assert.Equal("操作成功", (string)JObject.Parse(admin.Post("/StaffCategory/SaveStaffCategory", save))["message"]);
            var links = JArray.Parse(admin.Get("/StaffCategory/GetStaffJson?keyValue=" + category, true));
            Assert.Equal(new[] { 1, 2 }, links.Select(l => (int)l["STAFF_ID"]).OrderBy(id => id));
            // The staff picker for department 1 shows both linked staff as checked. The regex
            // counts inputs that have a numeric value followed by checked.
            Assert.Equal(2, Regex.Matches(admin.Get("/StaffCategory/SelectStaff?deptId=1&keyValue=" + category), "value=\"\\d+\" checked").Count);

            // Deleting by STAFF_CATEGORY_ID removes one link, leaving one of the two.
            admin.Post("/StaffCategory/DeleteForm", new Dictionary<string, string> { { "__RequestVerificationToken", token }, { "keyValue", (string)links[0]["STAFF_CATEGORY_ID"] } });
            Assert.Single(JArray.Parse(admin.Get("/StaffCategory/GetStaffJson?keyValue=" + category, true)));

            // An empty staffs list is refused with type 3 and the message shown. The one remaining
            // link is still there afterwards.
            save["staffs"] = "";
            var refused = JObject.Parse(admin.Post("/StaffCategory/SaveStaffCategory", save));
            Assert.Equal(3, (int)refused["type"]);
            Assert.Equal("操作失败,选择人员不能为空！", (string)refused["message"]);
            Assert.Single(JArray.Parse(admin.Get("/StaffCategory/GetStaffJson?keyValue=" + category, true)));
        }

        [Fact]
        public void MenuDataHoldsOnlyMenusOfTheStaffsPrivileges()
        {
            var clerkMenus = JObject.Parse(Browser.SignedIn("clerk", "clerk123").Get("/ClientData/Index"));
            var adminMenus = JObject.Parse(Browser.SignedIn("admin", "admin123").Get("/ClientData/Index"));

            // The distinct privilege ids across the clerk's child menus must be exactly these
            // three in sorted order, so no CATEGORY menu is present.
            var clerkPrivs = clerkMenus["menuChildData"].Select(m => (string)m["PRIV_ID"]).Distinct().OrderBy(p => p);
            Assert.Equal(new[] { "REPORT", "STAFF_CATEGORY", "TASK" }, clerkPrivs);
            Assert.Contains("/Category/Index", adminMenus["menuChildData"].Select(m => (string)m["EXEC_URL"]));
            Assert.Equal(2, (int)clerkMenus["menuChildData"].First(m => (string)m["EXEC_URL"] == "/StaffCategory/Form")["CLASS_LAYER"]);
            // menuParentData is keyed by string. Both users are expected to have an entry under
            // the key "1".
            Assert.NotNull(clerkMenus["menuParentData"]["1"]);
            Assert.NotNull(adminMenus["menuParentData"]["1"]);
        }

        [Fact]
        public void UploadedFileIsStoredAndItsPathAnswered()
        {
            // A fresh, unsigned Browser posts the upload, so the handler is reached without
            // sign-in. The file is sent as a multipart field named file.
            var content = new MultipartFormDataContent();
            content.Add(new ByteArrayContent(new byte[] { 1, 2, 3, 4 }), "file", "scan.png");

            var answer = JObject.Parse(new Browser().Post("/App_Ashx/UpFile.ashx", content));

            Assert.Equal("0", (string)answer["errno"]);
            string path = (string)answer["data"][0];
            // The answered path is relative, made of a 32-character generated name that keeps the
            // .png extension, for example ../..//uploadedFiles/ followed by 32 word characters and
            // .png.
            Assert.Matches("^\\.\\./\\.\\.//uploadedFiles/\\w{32}\\.png$", path);
            // The stored file is found by cutting the working directory at its /tests/ segment and
            // joining the web project's uploadedFiles folder with the answered file name. Its
            // bytes must match exactly.
            string file = Path.Combine(Directory.GetCurrentDirectory().Split(new[] { "/tests/" }, System.StringSplitOptions.None)[0], "005_GaltaTixWebMvc/src/uploadedFiles", Path.GetFileName(path));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(file));

            var page = new MultipartFormDataContent();
            page.Add(new ByteArrayContent(new byte[] { 1, 2, 3, 4 }), "file", "scan.aspx");
            // The same bytes under a .aspx name are refused with a plain-text answer rather than
            // JSON.
            Assert.Equal("error|file type is not allowed", new Browser().Post("/App_Ashx/UpFile.ashx", page));
        }

        /// <summary>
        /// Finds the top-level tree node whose text matches. Single throws when no node or several
        /// nodes match, and child nodes are not searched.
        /// </summary>
        static JToken Node(JArray tree, string text)
        {
            return tree.Single(n => (string)n["text"] == text);
        }
    }
}
