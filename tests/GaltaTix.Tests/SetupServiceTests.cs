/*
 * Database round-trip tests for the setup services behind categories: form fields, upload slots,
 * customer uploads, dictionary values, water cut-off notices and menus. Each test creates its own
 * categories or items through TestDb, with a per-run tag in names and keywords, so that filtered
 * queries only see that test's rows. It then drives one service through insert, paged search,
 * update, copy and delete, and checks each step by reading back through the same service.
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
    public class SetupServiceTests
    {
        [Fact]
        public void FormFieldsOfACategory()
        {
            var service = new FormFileldService(new FormFileldProvider());
            string tag = TestDb.Tag(), pager;
            // Three categories are created: one to fill, one to receive copies, and one left empty
            // to prove that the category filters work.
            int category = TestDb.NewCategory("字段" + tag), copy = TestDb.NewCategory("副本" + tag), other = TestDb.NewCategory("另一" + tag);
            service.Insert(new FormFileldEntity { CATEGORY_ID = category, FIELD_TITLE = "户名", FIELD_NAME = "CLIENT_NAME", IS_REQUIRED = true, SORT = 1 });
            service.Insert(new FormFileldEntity { CATEGORY_ID = category, FIELD_TITLE = "电话", FIELD_NAME = "TEL", SORT = 2 });

            // The two keyword arguments after the category id match different columns: the third
            // argument finds the field by its title fragment, and the fourth finds it by its
            // field-name fragment.
            var tel = service.GetPagedList(out pager, "", category.ToString(), "电", "").Single();
            Assert.Equal("CLIENT_NAME", service.GetPagedList(out pager, "", category.ToString(), "", "CLIENT").Single().FIELD_NAME);
            tel.CHECK_TIP = "请输入电话";
            service.Update(tel);
            Assert.Equal("请输入电话", service.FindEntity(tel.FORM_FIELD_ID).CHECK_TIP);

            // The second argument is an id to leave out of the check. Excluding the TEL row still
            // finds CLIENT_NAME, and an empty id excludes nothing.
            Assert.True(service.Exists("CLIENT_NAME", tel.FORM_FIELD_ID.ToString(), category.ToString()));
            Assert.True(service.Exists("CLIENT_NAME", "", category.ToString()));
            // Excluding TEL's own id when checking TEL's name returns false, which lets an edit
            // keep its unchanged name.
            Assert.False(service.Exists("TEL", tel.FORM_FIELD_ID.ToString(), category.ToString()));
            Assert.False(service.Exists("CLIENT_NAME", "", other.ToString()));

            // The target category comes first and the source category second. The copies are
            // expected in the source's SORT order.
            service.CopyField(copy.ToString(), category.ToString());
            Assert.Equal(new[] { "CLIENT_NAME", "TEL" }, service.GetPagedList(out pager, "", copy.ToString(), "", "").Select(f => f.FIELD_NAME));
            service.Delete(tel.FORM_FIELD_ID);
            // The category argument takes a comma-separated list of ids. After the delete, only
            // CLIENT_NAME remains across the empty category and the filled one.
            Assert.Single(service.GetPagedList(out pager, "", other + "," + category, "", ""));
            Assert.False(service.Exists("TEL", "", category.ToString()));

            string options = service.GetFileldOption("TASK_NO");
            // The selected option is expected with no space before the selected attribute, unlike
            // the menu option list below, so the match depends on that exact spacing.
            Assert.Contains("<option value=\"TASK_NO\"selected=\"selected\">TASK_NO</option>", options);
            Assert.Contains("<option value=\"REMARK6\">REMARK6</option>", options);
        }

        [Fact]
        public void UploadSlotsOfACategory()
        {
            var service = new UploadFileService(new UploadFileProvider());
            string tag = TestDb.Tag(), pager;
            int category = TestDb.NewCategory("资料" + tag), copy = TestDb.NewCategory("副本" + tag);
            service.Insert(new UploadFileEntity { CATEGORY_ID = category, FILE_NAME = "身份证", FILE_NUM = 2, IS_REQUIRED = true, SORT = 1 });
            service.Insert(new UploadFileEntity { CATEGORY_ID = category, FILE_NAME = "房产证", FILE_NUM = 1, SORT = 2 });

            var deed = service.GetPagedList(out pager, "", category.ToString(), "房产").Single();
            deed.FILE_DESC = "复印件";
            service.Update(deed);
            Assert.Equal("复印件", service.FindEntity(deed.UPLOAD_FILE_ID).FILE_DESC);
            service.CopyUploadFile(copy.ToString(), category.ToString());
            Assert.Equal(new[] { "身份证", "房产证" }, service.GetPagedList(out pager, "", copy.ToString()).Select(f => f.FILE_NAME));
            service.Delete(deed.UPLOAD_FILE_ID);
            Assert.Equal("身份证", service.GetPagedList(out pager, "", category.ToString()).Single().FILE_NAME);
        }

        [Fact]
        public void UploadsOfABatchAndOfAnApplication()
        {
            var service = new CustomUploadService(new CustomUploadProvider());
            string tag = TestDb.Tag(), batch = "b" + tag, pager;
            // InsertTempFile returns the new upload id. The next assertion expects consecutive
            // ids, which holds only if nothing else inserts into the table between the two calls.
            int first = service.InsertTempFile(new CustomUploadEntity { BATCH_ID = batch, UPLOAD_FILE_ID = 3, FILE_NAME = tag + "1.jpg", UPLOAD_FILE = "/up/1.jpg" });
            int second = service.InsertTempFile(new CustomUploadEntity { BATCH_ID = batch, UPLOAD_FILE_ID = 3, FILE_NAME = tag + "2.jpg", UPLOAD_FILE = "/up/2.jpg" });
            Assert.Equal(first + 1, second);
            Assert.Equal(batch, service.FindEntity(first).BATCH_ID);

            // Delete with a batch id only removes the upload when the batch matches. A different
            // batch leaves the row in place, as the following lookup checks.
            service.Delete(second, "another" + tag);
            Assert.NotNull(service.FindEntity(second));
            service.Delete(second, batch);
            Assert.Null(service.FindEntity(second));

            var task = Guid.NewGuid();
            var upload = service.FindEntity(first);
            upload.TASK_ID = task;
            upload.FILE_TAG = "正面";
            service.Update(upload);
            service.Insert(new CustomUploadEntity { TASK_ID = task, BATCH_ID = batch, UPLOAD_FILE_ID = 4, FILE_NAME = tag + "3.jpg", UPLOAD_FILE = "/up/3.jpg", CREATE_TIME = DateTime.Now });
            // Cloning copies every upload of the task, here the first file and the inserted third
            // one, into a new batch. The copies have an empty TASK_ID, and FILE_TAG is carried
            // over.
            var copies = service.CloneAsUpload(task.ToString(), "again" + tag).ToList();
            Assert.Equal(new[] { "/up/1.jpg", "/up/3.jpg" }, copies.Select(c => c.UPLOAD_FILE));
            Assert.All(copies, c => Assert.Equal(Guid.Empty, c.TASK_ID));
            Assert.Equal("正面", copies[0].FILE_TAG);
            // The keyword matches the tagged file names. Upload 1 and upload 3, plus their two
            // clones, give 4, because the second upload was deleted earlier.
            Assert.Equal(4, service.GetPagedList(out pager, "", tag).Count());

            service.Delete(copies[0].UPLOAD_ID);
            Assert.Null(service.FindEntity(copies[0].UPLOAD_ID));
        }

        [Fact]
        public void DictionaryValues()
        {
            var service = new DictService(new DictProvider());
            string item = "T" + TestDb.Tag(), pager;
            TestDb.Execute("INSERT INTO S_DICT_ITEM(DICT_ITEM,DICT_ITEM_DESC,IS_HIDDEN) VALUES(@item,'维修类型',0)", new { item });
            service.Insert(new DictValueEntity { DICT_ITEM = item, DICT_VALUE = "2", DICT_VALUE_DESC = "漏水", DICT_VALUE_SEQ = 2 });
            service.Insert(new DictValueEntity { DICT_ITEM = item, DICT_VALUE = "1", DICT_VALUE_DESC = "表坏", DICT_VALUE_SEQ = 1 });
            // A hidden value with the lowest sequence is left out of FindValueByItem but still
            // counted by the paged admin list, which is why there are 2 values and a count of 3.
            service.Insert(new DictValueEntity { DICT_ITEM = item, DICT_VALUE = "9", DICT_VALUE_DESC = "停用", DICT_VALUE_SEQ = 0, IS_HIDDEN = true });

            Assert.Equal("维修类型", service.FindItemAll().Single(i => i.DICT_ITEM == item).DICT_ITEM_DESC);
            var values = service.FindValueByItem(item).ToList();
            // Values come back ordered by DICT_VALUE_SEQ rather than by insertion order, so
            // sequence 1 comes before sequence 2.
            Assert.Equal(new[] { "表坏", "漏水" }, values.Select(v => v.DICT_VALUE_DESC));
            values[0].DICT_VALUE_DESC = "水表损坏";
            service.Update(values[0]);
            Assert.Equal("水表损坏", service.FindEntity(values[0].DICT_VALUE_ID).DICT_VALUE_DESC);
            Assert.Equal(3, service.GetPagedList(out pager, "", item).Count());
            service.Delete(values[1].DICT_VALUE_ID);
            Assert.Equal("水表损坏", service.FindValueByItem(item).Single().DICT_VALUE_DESC);
        }

        [Fact]
        public void CutOffWaterNotices()
        {
            var service = new CutOffWaterService(new CutOffWaterProvider());
            TestDb.Execute("INSERT INTO OC_CUTOFF_WATER(CUTOFF_REASON,CUTOFF_TIME,CUTOFF_AREA,CREATE_TIME) VALUES('管道维修','3月1日8:00-12:00','东区',@old),('抢修','3月2日全天','西区',@now)",
                new { old = DateTime.Now.AddDays(-1), now = DateTime.Now });
            int total;

            // This asks for page 1 with a page size of 1, which returns only the newest notice by
            // CREATE_TIME: the one inserted with the current time.
            var page = service.GetPagedList(out total, "", 1, 1).Single();

            // With an empty filter, the total counts every notice in the table, including rows
            // from other runs, so it is compared with a live COUNT.
            Assert.Equal(TestDb.Scalar<int>("SELECT COUNT(1) FROM OC_CUTOFF_WATER"), total);
            Assert.Equal("西区", page.CUTOFF_AREA);
            Assert.Equal("3月2日全天", service.FindEntity(page.CUTOFF_ID).CUTOFF_TIME);
        }

        [Fact]
        public void Menus()
        {
            var service = new MenuService(new MenuProvider());
            string tag = TestDb.Tag(), pager;
            // The fixed menu ids 9200 to 9203 must not already exist, or this precondition and the
            // later inserts fail.
            Assert.False(service.Exists("9200"));
            service.Insert(new MenuEntity { MENU_ID = 9200, PMENU_ID = 0, MENU_NAME = "系统" + tag, PRIV_ID = "P_SYS", SORT = 99 });
            service.Insert(new MenuEntity { MENU_ID = 9201, PMENU_ID = 9200, MENU_NAME = "栏目" + tag, EXEC_URL = "/Category/Index", PRIV_ID = "P_CAT", SORT = 2 });
            service.Insert(new MenuEntity { MENU_ID = 9202, PMENU_ID = 9201, MENU_NAME = "字段" + tag, EXEC_URL = "/FormFileld/Index", PRIV_ID = "P_FIELD", SORT = 1 });
            service.Insert(new MenuEntity { MENU_ID = 9203, PMENU_ID = 9200, MENU_NAME = "日志" + tag, SORT = 3 });

            Assert.True(service.Exists("9200"));
            Assert.Contains(service.FindParents(), m => m.MENU_ID == 9200);
            Assert.Contains("<option value=\"9200\" selected=\"selected\">系统" + tag + "</option>", service.GetMenuOption("9200"));
            DataTable tree = service.FindChilds(9200);
            // The tree is flattened depth-first in SORT order, so 9202 follows its parent 9201
            // before the sibling 9203. CLASS_LAYER gives the depth below 9200: 1, 2 and 1.
            Assert.Equal(new[] { 9201, 9202, 9203 }, tree.Rows.Cast<DataRow>().Select(r => (int)r["MENU_ID"]));
            Assert.Equal(new[] { 1, 2, 1 }, tree.Rows.Cast<DataRow>().Select(r => (int)r["CLASS_LAYER"]));
            Assert.Equal("P_FIELD", tree.Rows[1]["PRIV_ID"]);
            service.FindChilds(9200, true);
            // With the flag set, FindChilds(9201) returns only 9202, the single child under 9201.
            Assert.Equal(new[] { 9202 }, service.FindChilds(9201, true).Rows.Cast<DataRow>().Select(r => (int)r["MENU_ID"]));

            var log = service.FindEntity(9203);
            log.EXEC_URL = "/Log/Index";
            service.Update(log);
            Assert.Equal("/Log/Index", service.FindEntity(9203).EXEC_URL);
            Assert.Equal(9203, service.GetPagedList(out pager, "", "日志" + tag).Single().MENU_ID);
            service.Delete(9201);
            Assert.Equal(new[] { 9203 }, service.FindChilds(9200).Rows.Cast<DataRow>().Select(r => (int)r["MENU_ID"]));
            // After the delete, 9201 and its child 9202 drop out of the tree, yet Exists still
            // finds 9201, so the deleted row is expected to remain in the table.
            Assert.True(service.Exists("9201"));
        }
    }
}
