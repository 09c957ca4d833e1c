namespace Oblatix.ManicTime.Shared.StartupServices
{
    public enum StartupServiceStartResult
    {
        /// <summary>Every service started.</summary>
        Success,
        /// <summary>The service did its work; the next one starts.</summary>
        Finish,
        /// <summary>The service ends the run; no later service starts.</summary>
        StopApplication
    }
}
