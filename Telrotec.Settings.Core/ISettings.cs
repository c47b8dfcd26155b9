/*
 * Declares keyed storage of values, read back as a requested type with a fallback.
 */
namespace Telrotec.Settings.Core
{
    public interface ISettings
    {
        void Set(string key, object value);
        T Get<T>(string key, T defaultValue = default);
        bool Contains(string key);
        bool Remove(string key);
    }
}
