/*
 * Tests for the staff-facing services: workflow task lists and counts, per-staff menus limited by
 * role privileges, and staff assignment to categories. Each test creates its staff, roles and
 * workflow rows directly through TestDb. It then checks what each service returns for a staff
 * member who is linked to them, compared with one who is not or with a super user.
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
    public class StaffServiceTests
    {
        [Fact]
        public void WorkflowTaskListsAndCounts()
        {
            var service = new MyTaskService(new MyTaskProvider());
            string tag = TestDb.Tag();
            int staff = TestDb.NewStaff("wf" + tag), stranger = TestDb.NewStaff("x" + tag);
            TestDb.Execute("INSERT INTO S_STAFF_ROLES(STAFF_ID,ROLE_ID) VALUES(@staff,77)", new { staff });
            // The activity is received by role 77, which only the first staff member holds, so a
            // stranger should not see its steps in the sign list.
            TestDb.Execute("INSERT INTO WF_ACTIVITY(ACT_NAME,RECEIVE_TYPE,RECEIVE_ID) VALUES(@tag,'ROLE',77)", new { tag });
            int act = TestDb.Scalar<int>("SELECT ACT_ID FROM WF_ACTIVITY WHERE ACT_NAME=@tag", new { tag });
            TestDb.Execute("INSERT INTO WF_TASK(ORGAN_ID,TASK_NO,TASK_TITLE,TASK_STATUS,IS_DEL) VALUES(5,@tag,'维修',0,0)", new { tag });
            int task = TestDb.Scalar<int>("SELECT TASK_ID FROM WF_TASK WHERE TASK_NO=@tag", new { tag });
            // Three steps are added to one task. The first is unclaimed, with no receiver and
            // still to be signed, and feeds the sign list. The second is received by the staff
            // member and open, and feeds the task list. The third is completed by the staff member
            // on the last day of the month, and feeds the complete list.
            TestDb.Execute(@"INSERT INTO WF_TASK_STEP(TASK_ID,ACT_ID,SENDER_TIME,RECEIVE_ID,COMPLETE_TIME,ACT_STATUS,IS_SIGN)
                VALUES(@task,@act,GETDATE(),NULL,NULL,0,1),(@task,@act,GETDATE(),@staff,NULL,0,0),(@task,@act,GETDATE(),@staff,'2020-03-31 18:00:00',1,0)", new { task, act, staff });
            string pager;

            Assert.Equal(tag, service.GetPagedSignList(out pager, "", 1, 10, staff, false, tag).Single().TASK_NO);
            Assert.Empty(service.GetPagedSignList(out pager, "", 1, 10, stranger, false, tag));
            // The boolean set to true lets the stranger see the step anyway, and the extra title
            // keyword still matches the task.
            Assert.Single(service.GetPagedSignList(out pager, "", 1, 10, stranger, true, tag, "维修"));
            Assert.Equal(1, service.GetSignCount(staff, false));
            Assert.Equal(0, service.GetSignCount(stranger, false));
            Assert.Equal(staff, service.GetPagedTaskList(out pager, "", 1, 10, staff, false, tag).Single().RECEIVE_ID);
            Assert.Empty(service.GetPagedTaskList(out pager, "", 1, 10, stranger, false, tag));
            // The completion time falls late on the range's end day, so a range ending that day is
            // expected to include it and a range ending a day earlier to exclude it.
            Assert.Single(service.GetPagedCompleteList(out pager, "", 1, 10, staff, false, new DateTime(2020, 3, 1), new DateTime(2020, 3, 31), tag));
            Assert.Empty(service.GetPagedCompleteList(out pager, "", 1, 10, staff, false, new DateTime(2020, 3, 1), new DateTime(2020, 3, 30), tag));

            int category = TestDb.NewCategory("计数" + tag);
            new StaffCategoryService(new StaffCategoryProvider()).SaveStaffCategory(category.ToString(), staff.ToString());
            var applies = new CustomApplyService(new CustomApplyProvider());
            var apply = new CustomApplyEntity { TASK_ID = Guid.NewGuid(), CATEGORY_ID = category, APPLY_DATE = DateTime.Now, STATUS_DATE = DateTime.Now };
            applies.CommitApply(apply);
            // After the category is assigned to the staff member, the newly committed application
            // counts as one pending task for them.
            Assert.Equal(1, service.GetTaskCount(staff, false));
            Assert.Equal(0, service.GetCompleteCount(staff, false));
            apply.APPLY_STATUS = 1;
            apply.STAFF_ID = staff;
            // Setting status 1 together with the handling staff moves the application from the
            // pending count to the completed count.
            applies.UpdateStatusReason(apply);
            Assert.Equal(0, service.GetTaskCount(staff, false));
            Assert.Equal(1, service.GetCompleteCount(staff, false));
        }

        [Fact]
        public void StaffMenusFollowPrivileges()
        {
            var service = new StaffMenuService(new StaffMenuProvider());
            string tag = TestDb.Tag();
            // The optional second argument creates a super user, and the super user sees menus
            // without holding any role privilege.
            int staff = TestDb.NewStaff("menu" + tag), super = TestDb.NewStaff("root" + tag, true);
            TestDb.Execute("INSERT INTO S_STAFF_ROLES(STAFF_ID,ROLE_ID) VALUES(@staff,88)", new { staff });
            TestDb.Execute("INSERT INTO S_ROLE_PRIVS(ROLE_ID,PRIV_ID) VALUES(88,'P_APPLY')");
            TestDb.Execute(@"INSERT INTO S_MENU(MENU_ID,PMENU_ID,MENU_NAME,EXEC_URL,PRIV_ID,SORT,IS_DEL) VALUES
                (9100,0,'业务','','P_APPLY',1,0),(9101,9100,'申请','/TaskManage/Index','P_APPLY',1,0),(9102,9100,'栏目','/Category/Index','P_CATEGORY',2,0),(9103,9100,'旧','/Old','P_APPLY',3,1)");

            // Under 9100, child 9102 needs P_CATEGORY, which role 88 lacks, and 9103 is marked
            // deleted, so only 9101 is expected. The super user gets 9101 and 9102: a count of 2
            // that still excludes the deleted menu.
            DataTable menus = service.FindMenuChilds(9100, staff);
            var row = menus.Rows.Cast<DataRow>().Single();
            Assert.Equal(9101, row["MENU_ID"]);
            Assert.Equal(1, row["CLASS_LAYER"]);
            Assert.Equal(false, row["IS_CHECK"]);
            Assert.Equal(2, service.FindMenuChilds(9100, super).Rows.Count);

            service.Insert(new StaffMenuEntity { STAFF_ID = staff, PMENU_ID = 9100, MENU_ID = 9101, SORT = 1 });
            // IS_CHECK turns true once the staff member has their own menu entry for 9101.
            Assert.Equal(true, service.FindMenuChilds(9100, staff).Rows[0]["IS_CHECK"]);
            var mine = service.FindList(9100, staff, true).Single();
            // The first argument is the parent menu, so the entry filed under 9100 is not returned
            // when the parent asked for is 9101.
            Assert.Empty(service.FindList(9101, staff, true));
            Assert.Equal("申请", mine.MENU_NAME);
            service.UpdateSort(mine.STAFF_MENU_ID, 5);
            Assert.Equal(5, service.FindList(9100, staff).Single().SORT);
            Assert.Contains($"value=\"{mine.STAFF_MENU_ID}\" name=\"sort\">申请</ul>", service.GetSortHtml(staff, 9100));
            // Delete takes the parent menu and the staff id, and removes that staff member's
            // entries under the parent.
            service.Delete(9100, staff);
            Assert.Empty(service.FindList(9100, staff));
        }

        [Fact]
        public void StaffPerCategory()
        {
            var service = new StaffCategoryService(new StaffCategoryProvider());
            string tag = TestDb.Tag();
            int category = TestDb.NewCategory("分配" + tag);
            int a = TestDb.NewStaff("a" + tag, deptId: 31), b = TestDb.NewStaff("b" + tag, deptId: 31), c = TestDb.NewStaff("c" + tag, deptId: 32);

            // The staff ids are passed as one comma-separated string, and each link is stored with
            // type STAFF.
            service.SaveStaffCategory(category.ToString(), a + "," + c);
            Assert.Equal(new[] { a, c }, service.FindList(category).Select(s => s.STAFF_ID).OrderBy(id => id));
            Assert.All(service.FindList(category), s => Assert.Equal("STAFF", s.STAFF_CATEGORY_TYPE));
            // Saving again replaces the whole set: afterwards only b remains linked.
            service.SaveStaffCategory(category.ToString(), b.ToString());
            Assert.Equal(b, service.FindList(category).Single().STAFF_ID);

            // The department list covers every staff member in departments 31 and 32. RElATION_ID
            // holds the staff id when that person is linked to the category and 0 when not, so a
            // gets 0 and b gets its own id.
            var dept = service.GetListByDept("31,32", category.ToString()).Where(s => s.STAFF_NO.EndsWith(tag)).ToDictionary(s => s.STAFF_ID, s => s.RElATION_ID);
            Assert.Equal(0, dept[a]);
            Assert.Equal(b, dept[b]);
            // The three tagged staff members are a and b in department 31 and c in department 32.
            Assert.Equal(3, dept.Count);

            var link = service.FindList(category).Single();
            link.STAFF_ID = a;
            service.Update(link);
            service.Insert(new StaffCategoryEntity { STAFF_CATEGORY_TYPE = "STAFF", STAFF_ID = c, CATEGORY_ID = category });
            Assert.Equal(new[] { a, c }, service.FindList(category).Select(s => s.STAFF_ID).OrderBy(id => id));
            service.Delete(link.STAFF_CATEGORY_ID);
            Assert.Equal(c, service.FindList(category).Single().STAFF_ID);
            string pager;
            Assert.NotEmpty(service.GetPagedList(out pager, ""));
        }
    }
}
