/*
 * Holds two ordered lists. Add queues service types, and Install moves them to the installed list
 * that StartupServiceController walks in the order they were added.
 */
using System;
using System.Collections.Generic;

namespace Oblatix.ManicTime.Shared.StartupServices
{
    public class StartupServiceRegistry : IStartupServiceRegistry
    {
        private readonly List<Type> addedServices = new List<Type>();
        private readonly List<Type> installedServices = new List<Type>();

        public IReadOnlyList<Type> InstalledServices => installedServices;

        public IStartupServiceRegistry Add<TService>() where TService : IStartupService
        {
            addedServices.Add(typeof(TService));
            return this;
        }

        public void Install()
        {
            // A later Install appends only the types added since the previous one. A type added
            // twice is installed twice.
            installedServices.AddRange(addedServices);
            addedServices.Clear();
        }
    }
}
