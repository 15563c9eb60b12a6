/*
 * Stand-in for Firebase: a plain sign-in service (Firebase.Auth) and a small working replacement for
 * the realtime database client (Firebase.Database), both in-process on the JSON file that
 * FIREBASE_DATA names: {"secret": ..., "accounts": [{"email", "password", "uid", "verified"}],
 * "database": {...}}. Without it the backend is empty. A database call whose token is not the
 * file's secret is refused; writes go back to the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase
{
    static class Backend
    {
        static JObject _memory = new JObject();

        public static string Path => Environment.GetEnvironmentVariable("FIREBASE_DATA");

        public static JObject Read(string path) => string.IsNullOrEmpty(path) ? _memory : JObject.Parse(File.ReadAllText(path));

        public static void Write(string path, JObject data)
        {
            if (string.IsNullOrEmpty(path))
                _memory = data;
            else
                Android.Device.WriteFile(path, data.ToString());
        }
    }
}

namespace Firebase.Auth
{
    public class FirebaseAuthException : Exception
    {
        public FirebaseAuthException(string message) : base(message)
        {
        }
    }

    public class FirebaseAuthUserCollisionException : FirebaseAuthException
    {
        public FirebaseAuthUserCollisionException(string message) : base(message)
        {
        }
    }

    public class FirebaseUser
    {
        public string Uid { get; set; }
        public bool IsEmailVerified { get; set; }
    }

    public interface IAuthResult
    {
        FirebaseUser User { get; }
    }

    public class FirebaseAuth
    {
        class AuthResult : IAuthResult
        {
            public FirebaseUser User { get; set; }
        }

        public static FirebaseAuth Instance { get; } = new FirebaseAuth();

        public FirebaseUser CurrentUser { get; private set; }

        /// <summary>Two accounts under one email collide; no account with that email and password is refused.</summary>
        public async Task<IAuthResult> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            var accounts = (Backend.Read(Backend.Path)["accounts"] ?? new JArray()).Where(a => (string)a["email"] == email).ToList();
            if (accounts.Count > 1)
                throw new FirebaseAuthUserCollisionException("Another account already uses this email.");
            var account = accounts.FirstOrDefault(a => (string)a["password"] == password)
                ?? throw new FirebaseAuthException("The email or the password is wrong.");
            CurrentUser = new FirebaseUser { Uid = (string)account["uid"], IsEmailVerified = (bool?)account["verified"] == true };
            return new AuthResult { User = CurrentUser };
        }

        public void SignOut() => CurrentUser = null;
    }
}

namespace Firebase.Database
{
    using Firebase.Database.Query;

    public class FirebaseException : Exception
    {
        public FirebaseException(string message) : base(message)
        {
        }
    }

    public class FirebaseOptions
    {
        public Func<Task<string>> AuthTokenAsyncFactory { get; set; }
    }

    public class FirebaseClient
    {
        public FirebaseClient(string baseUrl, FirebaseOptions options = null)
        {
            Options = options ?? new FirebaseOptions();
        }

        internal FirebaseOptions Options { get; }

        public ChildQuery Child(string resourceName) => new ChildQuery(this, new[] { resourceName });
    }
}

namespace Firebase.Database.Query
{
    public class ChildQuery
    {
        readonly FirebaseClient _client;
        readonly string[] _path;

        internal ChildQuery(FirebaseClient client, string[] path)
        {
            _client = client;
            _path = path;
        }

        public ChildQuery Child(string resourceName) => new ChildQuery(_client, _path.Append(resourceName).ToArray());

        /// <summary>The value at this path; a missing one gives the type's default.</summary>
        public async Task<T> OnceSingleAsync<T>()
        {
            var data = await Authorized(Backend.Path);
            var value = _path.Aggregate(data["database"], (node, name) => node?[name]);
            return value == null || value.Type == JTokenType.Null ? default : value.ToObject<T>();
        }

        public async Task PutAsync<T>(T obj)
        {
            var path = Backend.Path;
            var data = await Authorized(path);
            var node = (JObject)(data["database"] ??= new JObject());
            foreach (var name in _path.Take(_path.Length - 1))
                node = (JObject)(node[name] ??= new JObject());
            node[_path.Last()] = JToken.FromObject(obj);
            Backend.Write(path, data);
        }

        async Task<JObject> Authorized(string path)
        {
            var token = _client.Options.AuthTokenAsyncFactory == null ? null : await _client.Options.AuthTokenAsyncFactory();
            var data = Backend.Read(path);
            if (token == null || token != (string)data["secret"])
                throw new FirebaseException("401 Unauthorized: the token is not the database secret");
            return data;
        }
    }
}
