using System;
using System.Collections.Generic;

namespace Oblatix.ManicTime.Shared.StartupServices
{
    public interface IStartupServiceRegistry
    {
        /// <summary>
        /// Queues a service; it runs only after Install, in the order it was added.
        /// </summary>
        IStartupServiceRegistry Add<TService>() where TService : IStartupService;

        void Install();

        IReadOnlyList<Type> InstalledServices { get; }
    }
}
