/*
 * Answers the view models' questions about the device and opens other apps through intents.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Android.Content;
using Android.Provider;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;

namespace MercenaryFinderMobile.Droid.Services;

public class HelperService : Core.Service.IHelperService
{
    /// <summary>
    /// IsRooted treats the device as rooted when any one of these paths exists; File.Exists returns
    /// false rather than throwing for a path it cannot read.
    /// </summary>
    static readonly string[] SuPaths =
    {
        "/system/app/Superuser.apk", "/sbin/su", "/system/bin/su", "/system/xbin/su", "/data/local/xbin/su",
        "/data/local/bin/su", "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su", "/su/bin/su"
    };

    /// <summary>
    /// Read on each access, so every member below uses the activity in front at that moment rather
    /// than one captured earlier.
    /// </summary>
    Android.App.Activity Context => Platform.CurrentActivity;

    public string VersionName => AppInfo.VersionString;

    public bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

    public (int Width, int Height) ScreenSize =>
        (Context.Resources.DisplayMetrics.WidthPixels, Context.Resources.DisplayMetrics.HeightPixels);

    /// <summary>Android lists enabled services as "package/class" entries separated by ':'.</summary>
    public bool IsMercenaryFinderMovingServiceEnabled =>
        (Settings.Secure.GetString(Context.ContentResolver, Settings.Secure.EnabledAccessibilityServices) ?? string.Empty)
        .Split(':')
        .Any(x => x.StartsWith(Context.PackageName + "/") && x.EndsWith(".MercenaryFinderMovingService"));

    public bool IsScreenCaptureServiceRunning => ScreenCaptureService.IsRunning;

    /// <summary>
    /// File.Exists serves as the predicate, so the scan stops at the first path that is found.
    /// </summary>
    public bool IsRooted => SuPaths.Any(File.Exists);

    public bool IsDebugged => Debugger.IsAttached;

    public void OpenUrl(string url) => Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));

    public void SendMail(string email, string subject, string text = "")
    {
        // The address goes into the mailto URI, so only apps that handle mailto answer
        // ActionSendto; the subject and body travel as extras.
        var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:" + email));
        intent.PutExtra(Intent.ExtraSubject, subject);
        intent.PutExtra(Intent.ExtraText, text);
        Context.StartActivity(intent);
    }

    public void OpenAccessibilitySettings() => Context.StartActivity(new Intent(Settings.ActionAccessibilitySettings));

    /// <summary>True only when the SHA-256 of the package file, in hex, is the given value.</summary>
    public bool VerifyApkIntegrity(string value)
    {
        // A null or empty expected hash fails at once, without reading the package.
        if (string.IsNullOrEmpty(value))
            return false;

        using var package = File.OpenRead(Context.PackageCodePath);
        // Convert.ToHexString gives uppercase hex, so the comparison ignores case and accepts a
        // lowercase value too; for example, "ab12" and "AB12" both match.
        return Convert.ToHexString(SHA256.HashData(package)).Equals(value, StringComparison.OrdinalIgnoreCase);
    }
}
