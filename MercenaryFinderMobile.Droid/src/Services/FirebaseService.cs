/*
 * The backend: sign-in through Firebase Auth, with the session kept in SettingsService.UserSession,
 * and the token balance and stored values in the realtime database at Constants.DATABASE_URL.
 */
using System;
using System.Threading.Tasks;
using Firebase.Auth;
using Firebase.Database;
using MercenaryFinderMobile.Core;

namespace MercenaryFinderMobile.Droid.Services;

public class FirebaseService : Core.Service.IFirebaseService
{
    readonly FirebaseClient _client = new FirebaseClient(Constants.DATABASE_URL,
        new FirebaseOptions { AuthTokenAsyncFactory = () => Task.FromResult(Constants.SECURITY_TOKEN) });

    public bool IsLoggedIn => !string.IsNullOrEmpty(SettingsService.UserSession);
    public string UserId => SettingsService.UserSession;

    /// <summary>An unverified account is signed out again; only Success keeps a session.</summary>
    public async Task<FirebaseResponse> Login(string email, string password)
    {
        try
        {
            var result = await FirebaseAuth.Instance.SignInWithEmailAndPasswordAsync(email, password);
            if (!result.User.IsEmailVerified)
            {
                FirebaseAuth.Instance.SignOut();
                return FirebaseResponse.NoVerified;
            }

            SettingsService.UserSession = result.User.Uid;
            return FirebaseResponse.Success;
        }
        catch (FirebaseAuthUserCollisionException)
        {
            return FirebaseResponse.Collision;
        }
        catch (Exception)
        {
            return FirebaseResponse.OtherError;
        }
    }

    public void Logout()
    {
        SettingsService.UserSession = string.Empty;
        FirebaseAuth.Instance.SignOut();
    }

    /// <summary>A user without a balance has 0 tokens.</summary>
    public Task<int> GetTokens() => _client.Child("users").Child(UserId).Child("tokens").OnceSingleAsync<int>();

    /// <summary>Refreshes SettingsService.Tokens from the backend; the bot may start only with tokens left.</summary>
    public async Task<bool> StartBot()
    {
        SettingsService.Tokens = await GetTokens();
        return SettingsService.Tokens > 0;
    }

    public async Task<bool> UpdateTokens()
    {
        await _client.Child("users").Child(UserId).Child("tokens").PutAsync(SettingsService.Tokens);
        return true;
    }

    public Task<string> GetDLL() => _client.Child("dll").OnceSingleAsync<string>();

    public Task<string> GetValue(string key) => _client.Child("values").Child(key).OnceSingleAsync<string>();
}
