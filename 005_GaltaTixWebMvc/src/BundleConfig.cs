/*
 * Registers two script bundles, jQuery and the jQuery cookie plugin, under virtual paths that
 * views can render. "{version}" lets the minified jQuery file match whatever version number its
 * name carries.
 */
using System.Web;
using System.Web.Optimization;

namespace GaltaTix.WebMvc
{
    public class BundleConfig
    {
        public static void RegisterBundles(BundleCollection bundles)
        {
            //jquery
            bundles.Add(new ScriptBundle("~/Content/scripts/jquery/js").Include(
                        "~/Content/scripts/jquery-{version}.min.js"));

            //cookie
            bundles.Add(new ScriptBundle("~/Content/scripts/jquery/cookie/js").Include(
                        "~/Content/scripts/jquery.cookie.js"));
        }
    }
}
