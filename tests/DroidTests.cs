/*
 * Checks the Android layer of the app against a simulated device. Dialog, toast and snackbar
 * results are read from the lines the device prints, and tests act on a dialog through
 * AlertDialog.Showing. Screen capture is checked through drawn pixels, while touch, converters,
 * the helper service and the base view model are checked through their direct results. Each test
 * first runs the AppTest constructor, which rebuilds the app and clears the printed lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Media.Projection;
using Android.Views;
using MercenaryFinderMobile.Core.Model;
using MercenaryFinderMobile.Core.Service;
using MercenaryFinderMobile.Core.ViewModels;
using MercenaryFinderMobile.Droid;
using MercenaryFinderMobile.Droid.Converters;
using MercenaryFinderMobile.Droid.Listeners;
using MercenaryFinderMobile.Droid.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.UI;
using MvvmCross.ViewModels;
using Xunit;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace MercenaryFinderMobile.Tests;

public class DroidTests : AppTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own PopupService created
    /// after AppTest has reset the app.
    /// </summary>
    readonly PopupService _popups = new PopupService();

    [Fact]
    public void Popup_HasOneOrTwoColouredButtons()
    {
        // Collects the name of each callback that runs, so the test can tell which button's action
        // fired.
        var pressed = "";
        // The final false makes the dialog not cancelable, which shows in the printed header, and
        // the null second label and action leave a single button.
        _popups.ShowPopup("T", "M", "OK", () => pressed += "ok", null, null, false);
        Assert.Equal(new[] { "dialog: T: M (not cancelable)", "  [OK #FFC79A00]" }, Printed);
        // Leaving out the last argument makes the dialog cancelable, and a second label adds a
        // second button with its own colour on the same printed line.
        _popups.ShowPopup("T", "M", "OK", () => pressed += "ok", "NO", () => pressed += "no");
        Assert.Equal("  [OK #FFC79A00] [NO #FFD32F2F]", Printed.Last());
        // Pressing the negative button runs only the "no" action, and nothing ever pressed the
        // first dialog's OK.
        AlertDialog.Showing.Press(false);
        Assert.Equal("no", pressed);
    }

    [Fact]
    public void Toast_ReplacesTheOneShowingAndSnackbarHasAnActionOnlyWhenGiven()
    {
        _popups.ShowToast("a");
        _popups.ShowToast("b", true);
        _popups.ShowSnackBar(new View(), "s", -2, "UNDO");
        _popups.ShowSnackBar(new View(), "s", -2, "UNDO", () => { });
        // The second toast cancels the one still showing before it appears. A snackbar prints its
        // action label only when a callback is also given.
        Assert.Equal(new[] { "toast: a", "toast cancelled: a", "toast: b", "snackbar: s", "snackbar: s [UNDO]" }, Printed);
    }

    [Fact]
    public void ListPopups_WriteTheChoicesBack()
    {
        var closed = "";
        var boxes = new List<CheckBoxModel> { new(1, "a"), new(2, "b", true) };
        _popups.ShowCheckBoxPopup("F", boxes, () => closed += "save", () => closed += "cancel");
        // Each Pick toggles one box, so box 0 goes from unchecked to checked and box 1 from
        // checked to unchecked, and the positive press then runs the save callback.
        AlertDialog.Showing.Pick(0);
        AlertDialog.Showing.Pick(1);
        AlertDialog.Showing.Press(true);
        Assert.Equal((true, false), (boxes[0].IsChecked, boxes[1].IsChecked));

        var radios = new List<RadioModel> { new("a", 1, true), new("b", 2), new("c", 3) };
        // Clears the checkbox dialog's lines so that only the radio dialog's output is compared.
        Device.Printed.Clear();
        _popups.ShowRadioGroupPopup("R", radios, () => closed += "save", () => closed += "cancel");
        // The current selection is marked "(x)", and choices are numbered from 0 in list order.
        Assert.Equal(new[] { "dialog: R", "  0. (x) a", "  1. ( ) b", "  2. ( ) c", "  [OK #FFC79A00] [Cancel #FFD32F2F]" }, Printed);
        AlertDialog.Showing.Pick(2);
        AlertDialog.Showing.Press(false);
        // The pick is written back even though the dialog was then cancelled, and only the picked
        // item stays selected.
        Assert.Equal(new[] { false, false, true }, radios.Select(x => x.IsSelected));
        Assert.Equal("savecancel", closed);
    }

    [Fact]
    public void ScreenshotManager_CapturesPaddedFramesKeepsTheLastAndStops()
    {
        // The simulated screen is 100 by 50, and one pixel is drawn at (3, 1) before the
        // projection starts.
        Environment.SetEnvironmentVariable("DEVICE_SCREEN", "100x50");
        Device.Draw(3, 1, unchecked((int)0xFF102030));
        var manager = (MediaProjectionManager)Platform.CurrentActivity.GetSystemService(Context.MediaProjectionService);
        var screenshotManager = new ScreenshotManager(manager.GetMediaProjection((int)Result.Ok, new Intent()), 100, 50, 420);

        var first = screenshotManager.CaptureScreen();
        // The returned frame is wider than the requested 100 (112), while its height stays 50.
        Assert.Equal((112, 50), (first.Width, first.Height));
        Assert.Equal(unchecked((int)0xFF102030), first.GetPixel(3, 1));
        // With nothing newly drawn, a second capture returns the same bitmap instance.
        Assert.Same(first, screenshotManager.CaptureScreen());

        Device.Draw(4, 2, -1);
        var second = screenshotManager.CaptureScreen();
        Assert.Equal(-1, second.GetPixel(4, 2));
        // A new frame recycles the previous bitmap, so callers must not keep using an older frame
        // after capturing again.
        Assert.True(first.IsRecycled);

        screenshotManager.StopProjection();
        Assert.Throws<InvalidOperationException>(() => screenshotManager.CaptureScreen());
    }

    /// <summary>
    /// Counts layout updates so the test can check that one move produces exactly one update.
    /// </summary>
    class WindowManager : IWindowManager
    {
        public int Updates;
        public void UpdateViewLayout(View view, WindowManagerLayoutParams layoutParams) => Updates++;
    }

    [Fact]
    public void TouchListener_DragsTheWindowXAgainstAndYWithTheFinger()
    {
        var layout = new WindowManagerLayoutParams { X = 100, Y = 200 };
        var windows = new WindowManager();
        var listener = new ViewOnTouchListener(windows, layout, new View());
        Assert.True(listener.OnTouch(null, MotionEvent.Obtain(0, 0, MotionEventActions.Down, 10, 10, 0)));
        Assert.True(listener.OnTouch(null, MotionEvent.Obtain(0, 0, MotionEventActions.Move, 40, 50, 0)));
        // Moving from (10, 10) to (40, 50) gives dx 30 and dy 40, so X becomes 100 - 30 = 70 and Y
        // becomes 200 + 40 = 240.
        Assert.Equal((70, 240, 1), (layout.X, layout.Y, windows.Updates));
        // Releasing the finger returns false, while down and move both report the event as
        // handled.
        Assert.False(listener.OnTouch(null, MotionEvent.Obtain(0, 0, MotionEventActions.Up, 40, 50, 0)));
    }

    [Fact]
    public void Converters_MapDrawableNamesAndVisibility()
    {
        var ids = new StringToIntValueConverter();
        // Empty and unknown drawable names both map to 0 instead of failing.
        Assert.Equal(new object[] { Resource.Drawable.icon, 0, 0 },
            new[] { "icon", "", "missing" }.Select(name => ids.Convert(name, typeof(int), null, null)));

        var visibility = new VisibilityConverter();
        // With no parameter, true gives Visible and false gives Collapsed. With "hidden", false
        // gives Hidden. Any other parameter yields Collapsed even for true.
        Assert.Equal(
            new object[] { MvxVisibility.Visible, MvxVisibility.Collapsed, MvxVisibility.Visible, MvxVisibility.Hidden, MvxVisibility.Collapsed },
            new[] { (true, null), (false, null), (true, "hidden"), (false, "hidden"), (true, "other") }
                .Select(c => visibility.Convert(c.Item1, typeof(object), c.Item2, null)));
    }

    [Fact]
    public void HelperService_RefusesAPackageCheckWithoutTheRightHashAndReadsOnlyItsOwnService()
    {
        var helper = Mvx.IoCProvider.Resolve<IHelperService>();
        // A null hash and a 64-character hash that is not the expected one are both refused.
        Assert.False(helper.VerifyApkIntegrity(null));
        Assert.False(helper.VerifyApkIntegrity(new string('0', 64)));
        // The enabled service has the expected class name but belongs to another package, so a
        // match on the class name alone is not enough.
        Environment.SetEnvironmentVariable("DEVICE_ACCESSIBILITY", "other.app/other.app.MercenaryFinderMovingService");
        Assert.False(helper.IsMercenaryFinderMovingServiceEnabled);
    }

    /// <summary>
    /// Exposes the protected save and task helpers of BaseViewModel and records what
    /// SpecificPrepare received.
    /// </summary>
    public class ParameterViewModel : BaseViewModel<string[]>
    {
        public string[] Prepared;

        public ParameterViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public override void SpecificPrepare(string[] parameter) => Prepared = parameter;
        public void Save(IMvxBundle bundle) => SaveStateToBundle(bundle);
        public void Run(Func<Task> task) => RunAsyncTaskInVoid(task);
    }

    /// <summary>
    /// Serves as both the provider and the logger, records the level and exception message of every
    /// entry, and enables every level.
    /// </summary>
    class Errors : ILoggerProvider, ILogger
    {
        public readonly List<string> Logged = new();
        public ILogger CreateLogger(string categoryName) => this;
        public void Dispose() { }
        public IDisposable BeginScope<TState>(TState state) => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel level, EventId id, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
            Logged.Add($"{level}: {exception?.Message}");
    }

    [Fact]
    public void BaseViewModel_PreparesSavesTheParameterAndLogsAFailedTask()
    {
        var errors = new Errors();
        Mvx.IoCProvider.Resolve<ILoggerFactory>().AddProvider(errors);
        // IoCConstruct fills the constructor's logger factory and navigation service from the
        // container.
        var screen = (ParameterViewModel)Mvx.IoCProvider.IoCConstruct(typeof(ParameterViewModel));
        var bundle = new MvxBundle();
        screen.Prepare(null);
        screen.Save(bundle);
        // A null parameter is stored as null and adds nothing to the bundle.
        Assert.Equal((null, null, 0), (screen.Parameter, screen.Prepared, bundle.Data.Count));

        screen.Prepare(new[] { "a" });
        Assert.Same(screen.Parameter, screen.Prepared);
        screen.Save(bundle);
        // Saving writes the view model's type name and the parameter serialized as JSON.
        Assert.Equal((typeof(ParameterViewModel).ToString(), "[\"a\"]"), (bundle.Data["ViewModelType"], bundle.Data["Parameter"]));

        // The task's exception is logged at Error level rather than thrown to the caller. Because
        // this happens asynchronously, the test polls for it.
        screen.Run(() => throw new InvalidOperationException("boom"));
        WaitFor(() => errors.Logged.Contains("Error: boom"));
    }
}
