/*
 * Resolves MVC dependencies from a fixed table. The table maps each service interface to a factory
 * that pairs the service with its SQL Server provider. Controllers are built by reflection: the
 * first public constructor is invoked, and each of its parameters is resolved recursively. Types
 * that are neither in the table nor concrete controllers return null, so MVC falls back to its own
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using GaltaTix.DBProvider.SQLServer;
using GaltaTix.IService;
using GaltaTix.Service;

namespace GaltaTix.WebMvc
{
    /// <summary>
    /// 依赖解析:控制器构造函数要的服务,用各自的提供者创建
    /// </summary>
    public class ServiceResolver : IDependencyResolver
    {
        /// <summary>
        /// Each factory call creates a new service and a new provider, so nothing is shared between
        /// resolutions.
        /// </summary>
        private static readonly Dictionary<Type, Func<object>> services = new Dictionary<Type, Func<object>>
        {
            { typeof(ICategoryService), () => new CategoryService(new CategoryProvider()) },
            { typeof(IStaffCategoryService), () => new StaffCategoryService(new StaffCategoryProvider()) },
            { typeof(ICustomApplyService), () => new CustomApplyService(new CustomApplyProvider()) },
            { typeof(IMenuService), () => new MenuService(new MenuProvider()) },
            { typeof(IStaffMenuService), () => new StaffMenuService(new StaffMenuProvider()) },
        };

        public object GetService(Type serviceType)
        {
            Func<object> create;
            if (services.TryGetValue(serviceType, out create))
                return create();
            if (!typeof(IController).IsAssignableFrom(serviceType) || serviceType.IsAbstract)
                return null;
            // Takes whichever public constructor reflection lists first, so each controller should
            // have exactly one.
            var constructor = serviceType.GetConstructors().First();
            // A parameter type that is missing from the table resolves to null and is passed as
            // null.
            return constructor.Invoke(constructor.GetParameters().Select(p => GetService(p.ParameterType)).ToArray());
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            // There are no multi-instance registrations, so MVC receives an empty sequence here.
            return Enumerable.Empty<object>();
        }
    }
}
