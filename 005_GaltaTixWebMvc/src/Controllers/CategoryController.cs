/*
 * Serves the category admin pages: a paged list with keyword search, form and icon views, and
 * endpoints that load one category, build a parent/child tree, and insert, update or delete
 * categories through the injected ICategoryService. The GET views are guarded by HandlerAuthorize.
 * The data endpoints carry AjaxOnly(false), so only AJAX requests reach them. Writes also require
 * an anti-forgery token and report back through the base class's Success JSON.
 */
using MiveNex.Util;
using MiveNex.Util.WebControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GaltaTix.Entity;
using GaltaTix.IService;
using GaltaTix.Util;
using GaltaTix.WebCode;

namespace GaltaTix.WebMvc.Controllers
{
    /// <summary>
    /// CategoryController
    /// </summary>
    public class CategoryController : MyControllerBase
    {

        /// <summary>
        /// Set once by the constructor; every action reads and writes categories only through it.
        /// </summary>
        private ICategoryService service;
        
        //采用构造函数注入需要的服务实例对象
        public CategoryController(ICategoryService _service)
        {
            service = _service;
        }

        [HttpGet]
        [HandlerAuthorize(PermissionMode.Enforce)]
        public ActionResult Index()
        {
            string where = string.Empty;
            
            string keyword = string.Empty;
			
            string jsonPage;  //回来的分页条件
            // The GET list starts with no filter, leaving where and keyword empty, and
            // GetPagedList hands back the pager state through jsonPage for the view.
            var data = service.GetPagedList(out jsonPage, where, keyword);

            ViewBag.Pager = jsonPage;
            ViewBag.Keyword = keyword;
            
		    return View (data);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Index(FormCollection collection)
        {
            string where = string.Empty;
			
            string parentId = this.Request.QueryString["parentId"];
			
            string keyword = string.Empty;
            // When no form was posted, the keyword falls back to the query string, e.g.
            // "?keyword=abc" searches for "abc".
            if (collection == null)
            {
                keyword = this.Request.QueryString["keyword"]; //使用查询的页码进行查询
            }
            else
            {
                keyword = collection["keyword"];
            }
            where = string.Format("&keyword={0}", keyword);
            
            // The keyword is packed into a fragment like "&keyword=abc" as where and is also
            // passed on its own. The pager state comes back in jsonPage.
            string jsonPage;  //回来的分页条件
            var data = service.GetPagedList(out jsonPage, where, keyword);

            ViewBag.Pager = jsonPage;
            ViewBag.Keyword = keyword;
            
		    return View (data);
        }


        #region 视图功能

        [HttpGet]
        [HandlerAuthorize(PermissionMode.Enforce)]
        public ActionResult List(string parentId)
        {
            return View();
        }


        [HttpGet]
        [HandlerAuthorize(PermissionMode.Enforce)]
        public ActionResult Form()
        {
            ViewBag.Options = service.GetOption("");
            return View();
        }


        [HttpGet]
        [HandlerAuthorize(PermissionMode.Enforce)]
        public ActionResult SelectIcon()
        {
            return View();
        }
        #endregion

        #region 获取数据

        [AjaxOnly(false)]
        [HttpGet]
        public ActionResult GetFormJson(string keyValue)
        {
            CategoryEntity data = service.FindEntity(keyValue);
            return Content(data.ToJson());
        }

        [AjaxOnly(false)]
        [HttpGet]
        public ActionResult GetTreeJson()
        {
            var data = service.FindList("");
            List<TreeEntity> TreeList = new List<TreeEntity>();
            foreach (CategoryEntity item in data)
            {
                TreeEntity tree = new TreeEntity();
                tree.id = item.CATEGORY_ID.ToString();
                tree.text = item.CATEGORY_NAME;
                tree.value = item.CATEGORY_ID.ToString();
                tree.showcheck = false;
                tree.isexpand = true;
                tree.complete = true;
                // A node has children when any category names it as PCATEGORY_ID. The whole list
                // is rescanned for each item, so the cost grows with the square of the count.
                tree.hasChildren = data.ToList().FindAll(p => p.PCATEGORY_ID == item.CATEGORY_ID).Count > 0;
                tree.parentId = item.PCATEGORY_ID.ToString();
                TreeList.Add(tree);
            }
            // The flat node list, each node carrying its parentId, goes to TreeToJson with "0" as
            // the starting id.
            return Content(TreeList.TreeToJson("0"));
        }
        
        #endregion

        #region 提交数据
		
        [ValidateAntiForgeryToken]
        [HttpPost]
        [AjaxOnly(false)]
        [ValidateInput(false)]
        public ActionResult SubmitForm(CategoryEntity entity, string keyValue)
        {

            // An empty keyValue means a new category. Otherwise keyValue becomes the id, e.g. "12"
            // gives CATEGORY_ID 12, overriding any id bound from the form.
            if (keyValue.IsEmpty())
            {
                service.Insert(entity);
            }
            else
            {
                entity.CATEGORY_ID = keyValue.ToInt();
                service.Update(entity);
            }
            return Success("操作成功");
        }

        [ValidateAntiForgeryToken]
        [HttpPost]
        [AjaxOnly(false)]
        public ActionResult DeleteForm(string keyValue)
        {

            service.Delete(keyValue);
            return Success("删除成功");
        }

        #endregion

    }
}
