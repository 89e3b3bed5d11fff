/*
 * Exercises CategoryService with the SQL Server provider against the test database. Each test
 * creates its own categories through TestDb, with names suffixed by TestDb.Tag(), and then checks
 * what the service reads back. The tests cover the WeChat index data and banner with their cached
 * variants, a category's setup lists and saved HTML, the category tree with lists and option
 * markup, paging, and note documents handled through NoteDocService.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using GaltaTix.DBProvider.SQLServer;
using GaltaTix.Entity;
using GaltaTix.Service;
using Xunit;

namespace GaltaTix.Tests
{
    public class CategoryServiceTests
    {
        readonly CategoryService service = new CategoryService(new CategoryProvider());

        [Fact]
        public void WeChatIndexDataAndBanner()
        {
            string tag = TestDb.Tag();
            int top = TestDb.NewCategory("用水服务" + tag);
            int child = TestDb.NewCategory("抄表" + tag, top);
            TestDb.NewCategory("孙栏目" + tag, child);

            // Only the direct child appears as an item, and the grandchild is not listed. A
            // category without an icon gives an empty iconPath and isOutside as the text "False".
            var group = service.GetWeChatIndexData().Single(g => g.title == "用水服务" + tag);
            var item = Assert.Single(group.items);
            Assert.Equal("抄表" + tag, item.prop);
            Assert.Equal("/apply/抄表" + tag, item.path);
            Assert.Equal("", item.iconPath);
            Assert.Equal("False", item.isOutside);

            // Passing true reads the cached banner list. After BANNER_SORT is set, the uncached
            // call sees the child, while the cached call still returns the earlier list with the
            // same count.
            var cached = service.GetWeChatIndexBanner(true);
            TestDb.Execute("UPDATE OC_SETUP_CATEGORY SET BANNER_SORT=1 WHERE CATEGORY_ID=@child", new { child });
            Assert.Contains(service.GetWeChatIndexBanner(), b => b.prop == "抄表" + tag);
            Assert.DoesNotContain(service.GetWeChatIndexBanner(true), b => b.prop == "抄表" + tag);
            Assert.Equal(cached.Count, service.GetWeChatIndexBanner(true).Count);
        }

        [Fact]
        public void SetUpCategoryHoldsItsNotesFieldsAndUploadsAndHtmlContentIsSaved()
        {
            string tag = TestDb.Tag();
            int id = TestDb.NewCategory("过户" + tag);
            new NoteDocService(new NoteDocProvider()).Insert(new NoteDocEntity { CATEGORY_ID = id, NOTE_TITLE = "须知", SORT = 1 });
            // The second field row is marked IS_DEL=1. GetSetUpCategory leaves it out of
            // FormFileldList, while GetFileldByCategoryId still counts both rows.
            TestDb.Execute("INSERT INTO OC_SETUP_FORM_FIELD(CATEGORY_ID,FIELD_TITLE,FIELD_NAME,HTML_ELEMENT,SORT,IS_DEL) VALUES(@id,'户号','CLIENT_NO',0,2,0),(@id,'旧','OLD',0,1,1)", new { id });
            TestDb.Execute("INSERT INTO OC_SETUP_UPLOAD_FILE(CATEGORY_ID,FILE_NAME,IS_REQUIRED,SORT) VALUES(@id,'身份证',1,1)", new { id });

            var category = service.GetSetUpCategory(id, "", "");
            Assert.Equal("须知", Assert.Single(category.NoteDocList).NOTE_TITLE);
            Assert.Equal("CLIENT_NO", Assert.Single(category.FormFileldList).FIELD_NAME);
            Assert.True(Assert.Single(category.UploadFileList).IS_REQUIRED);
            Assert.Equal(2, service.GetFileldByCategoryId(id, "").Count());
            Assert.Single(service.GetUploadFileByCategoryId(id, ""));

            // TEMPLET_HTML is built by CreateTamplate.SetContent from the lists just loaded. It
            // must come back unchanged after UpdateHtmlContent, as must the category name.
            category.TEMPLET_HTML = GaltaTix.Util.CreateTamplate.SetContent(category, "");
            category.HTML_CONTENT = "<p>说明</p>";
            category.TARGET_URL = "/TemplateApply/Index?categoryId=" + id;
            service.UpdateHtmlContent(category);
            var saved = service.FindEntity(id);
            Assert.Equal("<p>说明</p>", saved.HTML_CONTENT);
            Assert.Equal(category.TEMPLET_HTML, saved.TEMPLET_HTML);
            Assert.Equal("过户" + tag, saved.CATEGORY_NAME);
            // An id with no category gives null rather than an exception.
            Assert.Null(service.GetSetUpCategory(-1, "", ""));
        }

        [Fact]
        public void TreeAndLists()
        {
            string tag = TestDb.Tag();
            // The third argument orders siblings, so first sorts ahead of second even though it is
            // created after it. The category gone is deleted and must drop out of every list
            // below.
            int top = TestDb.NewCategory("树" + tag, 0, 1);
            int second = TestDb.NewCategory("二" + tag, top, 2);
            int first = TestDb.NewCategory("一" + tag, top, 1);
            int leaf = TestDb.NewCategory("叶" + tag, first);
            int gone = TestDb.NewCategory("删" + tag, top);
            service.Delete(gone);

            Assert.Contains(service.FindParents(), c => c.CATEGORY_ID == top);
            DataTable tree = service.FindChilds(top);
            // FindChilds walks depth first under top: first, then its child leaf on layer 2, then
            // second, giving layers 1, 2, 1. The top category itself and the deleted one are
            // absent.
            Assert.Equal(new[] { first, leaf, second }, tree.Rows.Cast<DataRow>().Select(r => (int)r["CATEGORY_ID"]));
            Assert.Equal(new[] { 1, 2, 1 }, tree.Rows.Cast<DataRow>().Select(r => (int)r["CLASS_LAYER"]));
            Assert.Equal(new[] { first, second }, service.FindListByParent(top).Select(c => c.CATEGORY_ID));
            Assert.Equal(2, service.GetListByParentId(top).Count());
            Assert.Equal(second, service.GetListByParentId(top, "二" + tag).Single().CATEGORY_ID);
            Assert.Equal(leaf, service.FindList("叶" + tag).Single().CATEGORY_ID);
            Assert.Empty(service.FindList("删" + tag));
            // GetOption marks the passed id as selected and HTML-encodes names, which the A&B
            // category checks as &amp;.
            Assert.Contains($"<option value=\"{leaf}\" selected=\"selected\">{WebUtility.HtmlEncode("叶" + tag)}</option>", service.GetOption(leaf.ToString()));
            TestDb.NewCategory("A&B" + tag);
            Assert.Contains($">A&amp;B{tag}</option>", service.GetOption());

            // With true, FindChilds answers from a cache. Refreshing the WeChat data with true
            // still returns the same DataTable instance for top, and another parent id gets its
            // own children.
            var cached = service.FindChilds(top, true);
            service.GetWeChatIndexData(true);
            Assert.Same(cached, service.FindChilds(top, true));
            Assert.Equal(new[] { leaf }, service.FindChilds(first, true).Rows.Cast<DataRow>().Select(r => (int)r["CATEGORY_ID"]));
        }

        [Fact]
        public void PagedCategoriesGiveTotalAndPage()
        {
            // Twelve more categories guarantee that more than ten exist, so the first page is
            // full. The total counts every undeleted category in the database, not only this
            // test's.
            for (int i = 0; i < 12; i++) TestDb.NewCategory("页" + TestDb.Tag());
            int total = TestDb.Scalar<int>("SELECT COUNT(1) FROM OC_SETUP_CATEGORY WHERE IS_DEL=0");
            string pager;
            var page = service.GetPagedList(out pager, "&keyword=x");
            Assert.Equal(10, page.Count());
            Assert.Contains($"共{total}条", pager);
            // The next-page link carries page 2 and size 10, followed by the passed query text,
            // with & encoded as &amp;.
            Assert.Contains("?page=2&amp;pageSize=10&amp;keyword=x", pager);
        }

        [Fact]
        public void NoteDocuments()
        {
            var notes = new NoteDocService(new NoteDocProvider());
            string tag = TestDb.Tag();
            int category = TestDb.NewCategory("文档" + tag);
            notes.Insert(new NoteDocEntity { CATEGORY_ID = category, NOTE_TITLE = "章程" + tag, SORT = 1 });
            notes.Insert(new NoteDocEntity { CATEGORY_ID = category, NOTE_TITLE = "须知" + tag, SORT = 2 });
            string pager;
            // The last two arguments filter by category id and title keyword, so only the 须知 note
            // matches.
            var found = notes.GetPagedList(out pager, "", category.ToString(), "须知").Single();
            found.NOTE_HTML = "<p>新</p>";
            notes.Update(found);
            found.NOTE_URL = "/doc/1.html";
            notes.UpdateURL(found);
            var saved = notes.FindEntity(found.NOTE_DOC_ID);
            Assert.Equal("<p>新</p>", saved.NOTE_HTML);
            Assert.Equal("/doc/1.html", saved.NOTE_URL);
            // Delete is soft: the note leaves the paged list, but FindEntity still returns it with
            // IS_DEL set.
            notes.Delete(found.NOTE_DOC_ID);
            Assert.Equal("章程" + tag, notes.GetPagedList(out pager, "", category.ToString()).Single().NOTE_TITLE);
            Assert.True(notes.FindEntity(found.NOTE_DOC_ID).IS_DEL);
        }
    }
}
