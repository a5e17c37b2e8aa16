using System;
using System.Collections.Generic;

namespace Garlavia.Sollerix.Zenrator.Client.Service
{
    /// <summary>
    /// Hands out the application's services by their interface type. The dialog service is
    /// registered from the start; Register replaces a service (e.g. a test's own).
    /// </summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        static ServiceLocator()
        {
            Register<IDialogService>(new DialogService());
        }

        public static void Register<T>(T service)
        {
            lock (_services)
            {
                _services[typeof(T)] = service;
            }
        }

        public static T Resolve<T>()
        {
            lock (_services)
            {
                object service;
                if (!_services.TryGetValue(typeof(T), out service))
                    throw new InvalidOperationException("No service is registered for " + typeof(T).Name);
                return (T)service;
            }
        }
    }
}
