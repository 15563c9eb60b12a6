/*
 * Declares the login outcomes and the backend service contract that view models use for sign-in,
 * the token balance and fetching stored values.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MercenaryFinderMobile.Core
{
    public enum FirebaseResponse
    {
        Success,
        OtherError,
        Collision,
        NoVerified
    }
}

namespace MercenaryFinderMobile.Core.Service
{
    public interface IFirebaseService
    {
        bool IsLoggedIn { get; }
        string UserId { get; }

        Task<FirebaseResponse> Login(string email, string password);
        void Logout();
        Task<int> GetTokens();
        Task<bool> StartBot();
        Task<bool> UpdateTokens();
        Task<string> GetDLL();
        /// <summary>
        /// May return null; MainViewModel stores whatever it gets.
        /// </summary>
        Task<string?> GetValue(string key);
    }
}
