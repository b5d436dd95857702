using System;
using System.Collections.Generic;
using System.Linq;

namespace Milabex.WPF.Services
{
    /// <summary>
    /// The application's global registry of services: each instance is registered under a type
    /// (an interface, a base or its own type) and looked up by that type.
    /// </summary>
    public static class ServiceManager
    {
        private static readonly object sync = new object();
        private static readonly List<KeyValuePair<Type, object>> services = new List<KeyValuePair<Type, object>>();

        /// <summary>
        /// Registers a service instance under the given type; a later registration of the same type replaces it.
        /// </summary>
        public static void AddService(Type serviceType, object service, ServiceLifetime lifetime = ServiceLifetime.Singleton)
        {
            lock (sync)
            {
                services.RemoveAll(s => s.Key == serviceType);
                services.Add(new KeyValuePair<Type, object>(serviceType, service));
            }
        }

        /// <summary>
        /// Returns the service registered under T, else the first registered service that is a T; null when there is none.
        /// </summary>
        public static T GetService<T>() where T : class
        {
            lock (sync)
            {
                foreach (var s in services)
                    if (s.Key == typeof(T))
                        return (T)s.Value;
            }
            return GetServices<T>().FirstOrDefault();
        }

        /// <summary>
        /// Returns every registered service that is a T (modules register their concrete types).
        /// </summary>
        public static IEnumerable<T> GetServices<T>() where T : class
        {
            lock (sync)
            {
                return services.Select(s => s.Value).OfType<T>().Distinct().ToList();
            }
        }

        public static bool HasService<T>() where T : class
        {
            return GetService<T>() != null;
        }
    }
}
