/*
 * The main screen's activity: START asks for screen capture and starts ScreenCaptureService with the
 * grant, STOP stops it; each resume refreshes the view model's token and button texts.
 */
using System;
using Android.App;
using Android.Content;
using Android.Media.Projection;
using Android.OS;
using MercenaryFinderMobile.Core.ViewModels;
using MercenaryFinderMobile.Droid.Services;
using MvvmCross.Platforms.Android.Views;

namespace MercenaryFinderMobile.Droid.Views;

public class MainView : MvxActivity<MainViewModel>
{
    /// <summary>
    /// Identifies the capture-permission request when its result comes back to OnActivityResult.
    /// </summary>
    const int ScreenCaptureRequestCode = 1;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // The view model raises this event for the start button, and the activity handles it
        // because starting or stopping capture needs Android APIs.
        ViewModel.StartButtonClick += OnStartButtonClick;
    }

    protected override void OnResume()
    {
        base.OnResume();
        ViewModel.OnResume();
    }

    void OnStartButtonClick(object sender, EventArgs e)
    {
        // One button toggles capture: while the service runs, a click stops it and refreshes the
        // view model's texts at once.
        if (ScreenCaptureService.IsRunning)
        {
            StopService(new Intent(this, typeof(ScreenCaptureService)));
            ViewModel.OnResume();
            return;
        }

        var manager = (MediaProjectionManager)GetSystemService(MediaProjectionService);
        // The user's answer arrives in OnActivityResult, and nothing starts until then.
        StartActivityForResult(manager.CreateScreenCaptureIntent(), ScreenCaptureRequestCode);
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);
        // A declined permission or another request's result is ignored, so no service starts.
        if (requestCode != ScreenCaptureRequestCode || resultCode != Result.Ok)
            return;

        var intent = new Intent(this, typeof(ScreenCaptureService));
        // The grant is passed on as extras under the keys that ScreenCaptureService reads back in
        // OnStartCommand.
        intent.PutExtra(ScreenCaptureService.ExtraResultCode, (int)resultCode);
        intent.PutExtra(ScreenCaptureService.ExtraResultData, data);
        StartForegroundService(intent);
    }
}
