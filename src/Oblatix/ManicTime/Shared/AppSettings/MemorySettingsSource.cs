namespace Oblatix.ManicTime.Shared.AppSettings
{
    /// <summary>
    /// Settings held in memory; a derived source replaces them through Changed.
    /// </summary>
    public class MemorySettingsSource
    {
        public MemorySettingsSource(DynamicSettings settings)
        {
            Settings = settings;
        }

        public DynamicSettings Settings { get; private set; }

        protected void Changed(DynamicSettings settings)
        {
            Settings = settings;
        }
    }
}
