using System;

namespace Oblatix.ManicTime.Shared
{
    /// <summary>
    /// Facts about the running client that other parts read at any time.
    /// </summary>
    public static class LocalClientInformation
    {
        private static Func<TimeSpan> runtimeBackend = () => TimeSpan.Zero;

        /// <summary>
        /// How long the client has been running, as the registered backend measures it.
        /// </summary>
        public static TimeSpan Runtime => runtimeBackend();

        public static void SetRuntimeBackend(Func<TimeSpan> backend)
        {
            runtimeBackend = backend;
        }
    }
}
