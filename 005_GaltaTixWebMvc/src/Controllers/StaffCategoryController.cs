/*
 * Serves the staff category pages and their AJAX endpoints, with both services supplied through
 * the constructor. Both Index actions page CategoryEntity records through the category service and
 * hand the pager text and keyword to the view through ViewBag. Staff lookups, saves and deletes go
 * through the staff category service. Writes are AJAX posts with an anti-forgery token that answer
 * with a Success or Error result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GaltaTix.WebCode;
using GaltaTix.IService;
using GaltaTix.Entity;
using MiveNex.Util;

namespace GaltaTix.WebMvc.Controllers
{
    public class StaffCategoryController : MyControllerBase
    {
        /// <summary>
        /// Staff category service, used for staff lookups by department, the JSON data, inserts,
        /// updates, deletes and staff assignment.
        /// </summary>
        private IStaffCategoryService service;
        /// <summary>
        /// Category service, used only for the paged listing in the two Index actions.
        /// </summary>
        private ICategoryService catagoryService;
        
        public StaffCategoryController(IStaffCategoryService _service, ICategoryService _catagoryService)
        {
            this.service = _service;
            this.catagoryService = _catagoryService;
        }

        // GET: StaffCategory
        [HttpGet]
        [HandlerAuthorize]
        public ActionResult Index()
        {
            string queryParam = string.Empty;
            string keyword = string.Empty;
            string P;
           // Both query string and keyword are empty here, so the first load passes no filter;
           // GetPagedList fills P with the pager output.
           IEnumerable<CategoryEntity> dbUser = catagoryService.GetPagedList(out P, queryParam, keyword);
            ViewBag.Pager = P;
            ViewBag.Keyword = keyword;
            return View(dbUser);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Index(FormCollection collection)
        {
            string queryParam = string.Empty;
            string keyword = string.Empty;
            string parentId = Request.QueryString["parentId"];
            // With no bound form collection the keyword is read from the query string, so a
            // GET-style request carrying keyword still filters.
            if (collection == null)
            {
                keyword = Request.QueryString["keyword"];
            }
            else
            {
                keyword = collection["keyword"];
            }
            // For keyword "abc" this gives "&keyword=abc", which GetPagedList receives along with
            // the keyword itself.
            queryParam = string.Format("&keyword={0}", keyword);
            string P;
            IEnumerable<CategoryEntity> dbUser = catagoryService.GetPagedList(out P, queryParam, keyword);
            ViewBag.Pager = P;
            ViewBag.Keyword = keyword;
            return View(dbUser);
        }

        // GET: StaffCategory/Form
        [HttpGet]
        [HandlerAuthorize]
        public ActionResult Form()
        {
            return View();
        }
        //按部门获取职员
        [HttpGet]
        [HandlerAuthorize]
        public ActionResult SelectStaff(string deptId, string keyValue)
        {
            List<int> depts = new List<int>();
            // The one department id is put in a list and comma-joined, so deptId "7" reaches
            // GetListByDept as "7".
            depts.Add(deptId.ToInt());
            var staffs = service.GetListByDept(string.Join(",", depts), keyValue);
            return View(staffs);
        }
        #region 获取数据
        //获取职员分类数据
        [HttpGet]
        [AjaxOnly]
        public ActionResult GetStaffJson(string keyValue)
        {
            var data =service.FindList(keyValue);
            return Content(data.ToJson());
        }
        #endregion

        #region 提交数据
        //提交职员分类信息
        [HttpPost]
        [AjaxOnly]
        [ValidateAntiForgeryToken]
        public ActionResult SubmitForm(StaffCategoryEntity entity, string keyValue)
        {
            // An empty keyValue means a new record; otherwise keyValue is converted to the record
            // id so Update targets that row.
            if (keyValue.IsEmpty())
            {
                service.Insert(entity);
            }
            else
            {
                entity.STAFF_CATEGORY_ID = keyValue.ToInt();
                service.Update(entity);
            }
            return Success("操作成功");
        }
        #endregion

        #region 删除数据
        //删除职员分类
        [AjaxOnly]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteForm(string keyValue)
        {
            // keyValue is passed to Delete as the raw string, without conversion.
            service.Delete(keyValue);
            return Success("删除成功");
        }
        [HttpPost]
        [AjaxOnly]
        [ValidateAntiForgeryToken]
        public ActionResult SaveStaffCategory(string keyValue, string staffs)
        {
            // An empty staff selection is rejected with an Error result before the service is
            // called, so nothing is saved.
            if (staffs.IsEmpty())
            {
                return Error("操作失败,选择人员不能为空！");
            }
            service.SaveStaffCategory(keyValue, staffs);
            return Success("操作成功");
        }
        #endregion
    }
}
