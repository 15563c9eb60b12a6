/*
 * Captures the screen through ScreenshotManager while the user has tokens: a frame every
 * SettingsService.Frequency ms, 5 tokens spent per second of run time, each change published as
 * UpdateTokensMessage. It stops at 0 tokens or when stopped, then releases the projection and
 * writes the balance back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Media.Projection;
using Android.OS;
using MercenaryFinderMobile.Core;
using MercenaryFinderMobile.Core.Service;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace MercenaryFinderMobile.Droid.Services;

public class ScreenCaptureService : Service
{
    public const string ExtraResultCode = "resultCode";
    public const string ExtraResultData = "data";
    /// <summary>
    /// Tokens charged per whole second of run time; see the balance calculation in Run.
    /// </summary>
    const int TokensPerSecond = 5;

    /// <summary>
    /// OnDestroy cancels this; Run checks it on each pass and the delay ends early on it, so
    /// stopping the service ends the capture loop.
    /// </summary>
    readonly CancellationTokenSource _stop = new CancellationTokenSource();

    /// <summary>
    /// Set when a start command arrives and cleared in OnDestroy; MainView and HelperService read
    /// it to tell whether capture is on.
    /// </summary>
    public static bool IsRunning { get; private set; }

    public override IBinder OnBind(Intent intent) => null;

    public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
    {
        IsRunning = true;
        // The result code and data are the capture grant that MainView passes on; a missing code
        // reads as 0.
        var projection = ((MediaProjectionManager)GetSystemService(MediaProjectionService))
            .GetMediaProjection(intent.GetIntExtra(ExtraResultCode, 0), (Intent)intent.GetParcelableExtra(ExtraResultData));
        // The capture loop runs off the main thread, so OnStartCommand returns at once; NotSticky
        // keeps Android from restarting the service without a grant.
        Task.Run(() => Run(projection));
        return StartCommandResult.NotSticky;
    }

    async Task Run(MediaProjection projection)
    {
        var firebaseService = Mvx.IoCProvider.Resolve<IFirebaseService>();
        // StartBot reloads the balance first; with no tokens left the service stops before any
        // virtual display is created.
        if (!await firebaseService.StartBot())
        {
            StopSelf();
            return;
        }

        var metrics = Resources.DisplayMetrics;
        var screenshotManager = new ScreenshotManager(projection, metrics.WidthPixels, metrics.HeightPixels, (int)metrics.DensityDpi);
        var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
        var tokensAtStart = SettingsService.Tokens;
        var started = DateTime.UtcNow;
        while (!_stop.IsCancellationRequested && SettingsService.Tokens > 0)
        {
            screenshotManager.CaptureScreen();
            // Task.WhenAny does not rethrow the delay's cancellation, so a stop ends the wait
            // quietly and the loop exits on its next check.
            await Task.WhenAny(Task.Delay(SettingsService.Frequency, _stop.Token));
            // The balance comes from elapsed time, not from a per-frame decrement; for example,
            // 100 tokens at start and 7.9 s elapsed give 100 - 5 * 7 = 65, and Math.Max keeps it
            // at 0 or above.
            var tokens = Math.Max(0, tokensAtStart - TokensPerSecond * (int)(DateTime.UtcNow - started).TotalSeconds);
            // Only a changed balance is stored and published, so frames within the same second
            // send no message.
            if (tokens != SettingsService.Tokens)
            {
                SettingsService.Tokens = tokens;
                messenger.Publish(new UpdateTokensMessage(this));
            }
        }

        // Reached both when stopped and when tokens run out; the final balance is written back
        // before the service stops itself.
        screenshotManager.StopProjection();
        await firebaseService.UpdateTokens();
        StopSelf();
    }

    public override void OnDestroy()
    {
        IsRunning = false;
        _stop.Cancel();
        base.OnDestroy();
    }
}
