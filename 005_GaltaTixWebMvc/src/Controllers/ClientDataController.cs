/*
 * Builds the menu data the client needs and returns it as one JSON object with three parts. The
 * first two are top-level menus and child menus, each filtered to entries whose PRIV_ID the
 * current user holds. The third is the current user's staff-menu list for the configured SystemId.
 * Each helper queries one service and returns its result typed as object.
 */
using MiveNex.Util;
using GaltaTix.Entity;
using GaltaTix.IService;
using GaltaTix.WebCode;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace GaltaTix.WebMvc.Controllers
{
    public class ClientDataController : MyControllerBase
    {
        IMenuService menuService;
        IStaffMenuService staffMenuService;

        public ClientDataController(IMenuService _menuService, IStaffMenuService _staffMenuService)
        {
            menuService = _menuService;
            staffMenuService = _staffMenuService;
        }
        // GET: /ClientData/
        public ActionResult Index()
        {
            //获取后台数据
            var menuParentData = GetMenuParentData();
            var menuChildData = GetMenuChildData();
            var staffMenuData = GetStaffMenuData();
            
            var value = new
            {
                menuParentData = menuParentData,
                menuChildData = menuChildData,
                staffMenuData = staffMenuData
            };
            return Content(value.ToJson());
        }
        private object GetMenuParentData()
        {
            var data = menuService.FindParents(true);
            // Keyed by MENU_ID as text; Dictionary.Add throws if two permitted parent menus share
            // an id.
            Dictionary<string, object> cache = new Dictionary<string, object>();
            foreach (MenuEntity entity in data)
            {
                if (SystemInfo.CurrentUserHasPriv(entity.PRIV_ID))
                {
                    cache.Add(entity.MENU_ID.ToString(), entity);
                }
            }
            return cache;
        }
        private object GetMenuChildData()
        {
            string systemId = ConfigHelper.GetValue("SystemId");
            var data = menuService.FindChilds(systemId.ToInt(), true);
            // Clone copies only the columns, so dt starts empty and receives just the permitted
            // rows.
            var dt = data.Clone();
            foreach (DataRow item in data.Rows)
            {
                if (SystemInfo.CurrentUserHasPriv(item["PRIV_ID"].ToString()))
                {
                    // Only these nine columns are copied into the new row; any other column of the
                    // schema stays empty.
                    DataRow dr = dt.NewRow();
                    dr["MENU_ID"] = item["MENU_ID"];
                    dr["PMENU_ID"] = item["PMENU_ID"];
                    dr["MENU_NAME"] = item["MENU_NAME"];
                    dr["EXEC_URL"] = item["EXEC_URL"];
                    dr["OPEN_MODE"] = item["OPEN_MODE"];
                    dr["MENU_ICON"] = item["MENU_ICON"];
                    dr["SORT"] = item["SORT"];
                    dr["PRIV_ID"] = item["PRIV_ID"];
                    dr["CLASS_LAYER"] = item["CLASS_LAYER"];
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
        private object GetStaffMenuData()
        {
            string systemId = ConfigHelper.GetValue("SystemId");
            string staffId = SystemInfo.CurrentUserId;
            // Unlike the two menu lists, this result is not filtered by privilege here.
            var data = staffMenuService.FindList(systemId.ToInt(), staffId.ToInt(), true);

            return data;
        }
    }
}
