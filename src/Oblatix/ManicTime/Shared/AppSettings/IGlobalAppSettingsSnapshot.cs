namespace Oblatix.ManicTime.Shared.AppSettings;

public interface IGlobalAppSettingsSnapshot
{
    /// <summary>
    /// The stored value, or default(T) when the key is unset.
    /// </summary>
    T Get<T>(string key);

    ClientSettingsValues GetClientSettings();
}
