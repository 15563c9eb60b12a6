/*
 * Keeps the crypto store's values in the app's settings store.
 */
using Plugin.Settings;

namespace MercenaryFinderMobile.Droid.Services;

public class CryptoService : Core.Service.ICryptoService
{
    public void SetValue(string key, string value) => CrossSettings.Current.AddOrUpdateValue(key, value);

    public string GetValue(string key) => CrossSettings.Current.GetValueOrDefault(key, string.Empty);
}
