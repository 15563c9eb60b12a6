/*
 * Key-value store contract; MainViewModel treats a null or empty result as missing and fetches it
 * again.
 */
using System.Security.Cryptography;

namespace MercenaryFinderMobile.Core.Service
{
    public interface ICryptoService
    {
        void SetValue(string key, string value);
        string GetValue(string key);
    }
}
