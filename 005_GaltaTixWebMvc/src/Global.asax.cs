/*
 * Starts the MVC application. It registers the global filters, a default route that lands on
 * Login/Index, the script bundles, and the ServiceResolver that builds controllers and their
 * services.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Optimization;
using System.Web.Routing;

namespace GaltaTix.WebMvc
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Login", action = "Index", id = UrlParameter.Optional });
            BundleConfig.RegisterBundles(BundleTable.Bundles);
            // Without this resolver, controllers whose constructors take service interfaces could
            // not be created.
            DependencyResolver.SetResolver(new ServiceResolver());
        }
    }
}
