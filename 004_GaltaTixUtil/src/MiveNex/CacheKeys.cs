/*
 * Names the cache entries for backend menus, their DataTable form, and staff menus.
 */
namespace MiveNex.Util.Keys
{
    /// <summary>
    /// 缓存键
    /// </summary>
    public enum CacheKeys
    {
        BACKENDMENU,
        BACKENDMENU_DT,
        BACKENDSTAFFMENU
    }
}
