/*
 * Gives every test a freshly started app. Its constructor unsets the device environment variables,
 * points the backend and the settings at new temporary files, runs Setup, clears the printed lines
 * and keeps the navigation service. Tests then read results back through Backend, Printed and
 * WaitFor. Parallel runs are disabled because this state lives in process-wide environment
 * variables and static members.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android;
using MercenaryFinderMobile.Droid;
using MvvmCross;
using MvvmCross.Navigation;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MercenaryFinderMobile.Tests;

/// <summary>Sets the app up as Setup and App do, on a fresh backend file, settings file and device.</summary>
public abstract class AppTest
{
    /// <summary>
    /// Two accounts share one email but differ in password and uid, one account is unverified, and
    /// only u1 has a tokens record.
    /// </summary>
    public const string Data = """
        { "secret": "SECURITY_TOKEN_PLACEHOLDER",
          "accounts": [ { "email": "a@x.io", "password": "pw", "uid": "u1", "verified": true },
                        { "email": "b@x.io", "password": "pw", "uid": "u2", "verified": false },
                        { "email": "c@x.io", "password": "pw", "uid": "u3", "verified": true },
                        { "email": "c@x.io", "password": "pw2", "uid": "u4", "verified": true } ],
          "database": { "users": { "u1": { "tokens": 900 } }, "values": { "k": "k1", "i": "i1", "x": "x1" } } }
        """;

    protected readonly MvxNavigationService Navigation;

    protected AppTest()
    {
        // Unset so that a screen, offline or accessibility value set by an earlier test does not
        // carry over.
        foreach (var name in new[] { "DEVICE_SCREEN", "DEVICE_OFFLINE", "DEVICE_ACCESSIBILITY" })
            Environment.SetEnvironmentVariable(name, null);
        // A new file for each test keeps one test's backend writes away from the next.
        Environment.SetEnvironmentVariable("FIREBASE_DATA", TempFile(Data));
        Environment.SetEnvironmentVariable("SETTINGS_FILE", TempFile("{}"));
        new Setup().Initialize();
        // Drops whatever Setup printed so that tests compare only their own output.
        Device.Printed.Clear();
        Navigation = (MvxNavigationService)Mvx.IoCProvider.Resolve<IMvxNavigationService>();
    }

    public static string TempFile(string text)
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        return path;
    }

    protected static JToken Backend(string path) =>
        JObject.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("FIREBASE_DATA"))).SelectToken(path);

    protected static string[] Printed => Device.Printed.ToArray();

    /// <summary>
    /// Polls every 20 ms until the condition holds or ms has passed, about 150 checks for the
    /// default, then asserts once more so a slow condition fails instead of hanging.
    /// </summary>
    protected static void WaitFor(Func<bool> condition, int ms = 3000)
    {
        for (var waited = 0; !condition() && waited < ms; waited += 20)
            Thread.Sleep(20);
        Assert.True(condition());
    }
}
