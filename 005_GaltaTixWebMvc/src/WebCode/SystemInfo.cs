/*
 * Answers permission questions for the current request. The user's privilege ids come from
 * FindMenuChilds(0, user id) and are cached in HttpContext.Items for the rest of the request. The
 * page's privilege id is found by matching the routed /controller/action path against the EXEC_URL
 * of the menus under SystemId. Super users pass every check, and other users pass when the page's
 * id is in their list. CurrentUserId, the privilege list and CurrentUserHasPriv all need a
 * signed-in operator in session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using GaltaTix.IService;
using MiveNex.Util;

namespace GaltaTix.WebCode
{
    /// <summary>
    /// 当前职员与当前页面的权限:职员的权限是从顶级菜单(含本系统菜单SystemId本身)起他可用的菜单的PRIV_ID,
    /// 页面的权限是执行地址(EXEC_URL)为当前页面路径(/控制器/动作)的菜单的PRIV_ID
    /// </summary>
    public static class SystemInfo
    {
        public static string CurrentUserId
        {
            get { return OperatorProvider.Provider.Current().UserId; }
        }

        public static List<string> CurrentUserPrivIdList
        {
            get
            {
                // 一次请求中只查一次
                var list = HttpContext.Current.Items["CurrentUserPrivIdList"] as List<string>;
                if (list == null)
                {
                    // The id string goes through ToInt, so a non-numeric id queries staff 0.
                    var menus = DependencyResolver.Current.GetService<IStaffMenuService>().FindMenuChilds(0, CurrentUserId.ToInt());
                    // PRIV_ID values are kept as strings and compared as strings.
                    list = menus.Rows.Cast<DataRow>().Select(r => r["PRIV_ID"].ToString()).ToList();
                    HttpContext.Current.Items["CurrentUserPrivIdList"] = list;
                }
                return list;
            }
        }

        public static string CurrentPrivId
        {
            get
            {
                // 按路由取得页面的路径,"/Category"与"/Category/Index"是同一页面
                var route = HttpContext.Current.Request.RequestContext.RouteData.Values;
                // For a request to /Category, the route's default action supplies Index, so the
                // path becomes /Category/Index.
                string path = "/" + route["controller"] + "/" + route["action"];
                var menus = DependencyResolver.Current.GetService<IMenuService>().FindChilds(SystemId);
                // Takes the first case-insensitive match. If no menu has this path, the page has
                // no privilege id and null is returned.
                var menu = menus.Rows.Cast<DataRow>().FirstOrDefault(r => string.Equals(r["EXEC_URL"].ToString(), path, StringComparison.OrdinalIgnoreCase));
                return menu == null ? null : menu["PRIV_ID"].ToString();
            }
        }

        public static bool CurrentUserHasPriv(string privId)
        {
            // The || short-circuits, so for super users the staff menus are never queried.
            return OperatorProvider.Provider.Current().IsSuper || CurrentUserPrivIdList.Contains(privId);
        }

        private static int SystemId
        {
            // Read on every access. A missing or non-numeric setting gives 0.
            get { return ConfigHelper.GetValue("SystemId").ToInt(); }
        }
    }
}
