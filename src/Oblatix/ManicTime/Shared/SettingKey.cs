/*
 * Wraps the name string of a setting, which is fixed at construction.
 */
namespace Oblatix.ManicTime.Shared
{
    public class SettingKey
    {
        public SettingKey(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
