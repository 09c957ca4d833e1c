using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Oblatix.ManicTime.Shared.Diagnostics;

namespace Oblatix.ManicTime.Shared.StartupServices
{
    /// <summary>
    /// Starts the installed services one after another, resolving each only when its turn comes,
    /// and stops the started ones in reverse order.
    /// </summary>
    public class StartupServiceController
    {
        private readonly IStartupServiceRegistry registry;
        private readonly IContainer container;
        private readonly Stack<IStartupService> startedServices = new Stack<IStartupService>();

        public StartupServiceController(IStartupServiceRegistry registry, IContainer container)
        {
            this.registry = registry;
            this.container = container;
        }

        /// <summary>
        /// A service that asks to stop the application, or that fails, ends the chain and is not
        /// counted as started; a failure is logged and reported as StopApplication.
        /// </summary>
        public async Task<StartupServiceStartResult> StartAllAsync(CancellationToken cancellationToken)
        {
            foreach (var serviceType in registry.InstalledServices)
            {
                IStartupService service;
                StartupServiceStartResult result;
                try
                {
                    service = (IStartupService)container.Resolve(serviceType);
                    result = await service.StartAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    TraceTool.Error(e);
                    return StartupServiceStartResult.StopApplication;
                }

                if (result == StartupServiceStartResult.StopApplication)
                    return result;
                startedServices.Push(service);
            }

            return StartupServiceStartResult.Success;
        }

        public async Task StopAllAsync(CancellationToken cancellationToken)
        {
            while (startedServices.Count > 0)
            {
                var service = startedServices.Pop();
                try
                {
                    await service.StopAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    TraceTool.Error(e);
                }
            }
        }
    }
}
