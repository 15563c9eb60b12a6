/*
 * End-to-end tests of the app running on the stubs. StartedAppTests starts Example.dll as a child
 * process with its own settings file and backend data. It types commands on standard input and
 * compares the "screen:" lines the process prints, which covers state that must survive a restart.
 * AppJobsTests runs in the test process and uses members such as Printed, Navigation, WaitFor and
 * Backend. It builds view models through Mvx.IoCProvider and drives their commands directly. Both
 * steer the device stubs with DEVICE_* environment variables and the FIREBASE_DATA file, and they
 * judge results by printed toast, dialog, loading and screen lines, saved settings and backend
 * values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android;
using AndroidX.AppCompat.App;
using MercenaryFinderMobile.Core;
using MercenaryFinderMobile.Core.Service;
using MercenaryFinderMobile.Core.ViewModels;
using MercenaryFinderMobile.Droid.Services;
using MvvmCross;
using MvvmCross.ViewModels;
using Xunit;

namespace MercenaryFinderMobile.Tests;

/// <summary>
/// Each test starts a separate process, so nothing in this test process's static state carries
/// over. Only the settings file passed in links one run to the next.
/// </summary>
public class StartedAppTests
{
    /// <summary>Runs the start as the README does, with these lines typed in.</summary>
    static (string[] Lines, bool Exited, TimeSpan Took) RunApp(string settings, string input, bool closeInput = true)
    {
        // The child receives a temporary copy of AppTest.Data as its backend. Runs that share a
        // settings path therefore share only the saved session and settings.
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            { RedirectStandardInput = true, RedirectStandardOutput = true };
        info.Environment["SETTINGS_FILE"] = settings;
        info.Environment["FIREBASE_DATA"] = AppTest.TempFile(AppTest.Data);
        // ProcessStartInfo.Environment starts as a copy of this process's environment.
        // AppJobsTests sets these variables with Environment.SetEnvironmentVariable, so they are
        // removed to keep such values out of the child.
        foreach (var name in new[] { "DEVICE_SCREEN", "DEVICE_OFFLINE", "DEVICE_ACCESSIBILITY" })
            info.Environment.Remove(name);
        var watch = Stopwatch.StartNew();
        using var process = Process.Start(info);
        // Reading begins before any input is written, so the child cannot stall on a full stdout
        // pipe while the test is still writing.
        var output = process.StandardOutput.ReadToEndAsync();
        process.StandardInput.Write(input);
        // With closeInput false, stdin stays open, so the app cannot stop by reaching the end of
        // its input. PackageCheck relies on this to show that the app ends on its own.
        if (closeInput)
            process.StandardInput.Close();
        // After 15 seconds a hung child is killed and Exited is false. Whatever it printed up to
        // then is still returned in Lines.
        var exited = process.WaitForExit(15000);
        if (!exited)
            process.Kill();
        // Trimming each entry strips any "\r" left by "\r\n" endings, and empty entries are
        // dropped, so blank lines never show up in comparisons.
        return (output.Result.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries), exited, watch.Elapsed);
    }

    [Fact]
    public void Start_OpensStartAndTheSessionAndItsLogoutSurviveARestart()
    {
        // "{}" is an empty JSON object, so FileSettings reads every key as missing and the first
        // run starts with no saved session.
        var settings = AppTest.TempFile("{}");
        // The trace runs Start, then Continue to Login, then back to Start, then Continue to Login
        // again, then a login to Main. Only "screen:" lines are compared, so toasts and loading
        // lines may appear in between.
        var first = RunApp(settings, "run ContinueCommand\nback\nrun ContinueCommand\nset Email a@x.io\nset Password pw\nrun LoginCommand\nquit\n");
        Assert.Equal(new[] { "screen: Start", "screen: Login", "screen: Start", "screen: Login", "screen: Main" },
            first.Lines.Where(l => l.StartsWith("screen:")));

        // The same settings file is reused, so the session saved by the first run's login makes
        // the app go from Start straight to Main. Logout returns to Start, and "back" leaves no
        // screen at all.
        var second = RunApp(settings, "run LogoutCommand\nback\nquit\n");
        Assert.Equal(new[] { "screen: Start", "screen: Main", "screen: Start", "screen: (none)" },
            second.Lines.Where(l => l.StartsWith("screen:")));

        // The whole output is compared here, not just the screen lines. The logout therefore
        // persisted, and Continue now prints only Login.
        Assert.Equal(new[] { "screen: Start", "screen: Login" }, RunApp(settings, "run ContinueCommand\nquit\n").Lines);
    }

    [Fact]
    public void PackageCheck_EndsTheAppFiveToTenSecondsAfterTheStartScreenOpens()
    {
        // The "show" input is written and stdin stays open. The 5 to 14 second window sits below
        // RunApp's 15 second kill, which leaves room for process start-up on top of the delay the
        // test name states.
        var run = RunApp(AppTest.TempFile("{}"), "show\n", closeInput: false);
        Assert.True(run.Exited);
        Assert.InRange(run.Took.TotalSeconds, 5, 14);
    }
}

/// <summary>
/// xUnit creates a new instance for each test, so _changed starts empty in every test.
/// </summary>
public class AppJobsTests : AppTest
{
    [Fact]
    public void Setup_RegistersTheDroidServicesAndTheStartScreen()
    {
        Assert.IsType<PopupService>(Mvx.IoCProvider.Resolve<IPopupService>());
        Assert.IsType<HelperService>(Mvx.IoCProvider.Resolve<IHelperService>());
        Assert.IsType<CryptoService>(Mvx.IoCProvider.Resolve<ICryptoService>());
        Assert.IsType<FirebaseService>(Mvx.IoCProvider.Resolve<IFirebaseService>());
        // IUserDialogs must resolve to the shared UserDialogs.Instance, not to a new object.
        Assert.Same(UserDialogs.Instance, Mvx.IoCProvider.Resolve<IUserDialogs>());
        Assert.IsType<MvxAppStart<StartViewModel>>(Mvx.IoCProvider.Resolve<IMvxAppStart>());
    }

    [Fact]
    public async Task Continue_NeedsAConnectionThenOpensLoginOrMain()
    {
        // IoCConstruct builds the screen without Navigate, so it is not on the back stack.
        // Navigation.Top then shows only where Continue navigated.
        var start = (StartViewModel)Mvx.IoCProvider.IoCConstruct(typeof(StartViewModel));
        // While offline, Continue prints only the toast, with no loading line and no navigation.
        Environment.SetEnvironmentVariable("DEVICE_OFFLINE", "1");
        await start.ContinueCommand.ExecuteAsync();
        Assert.Equal(new[] { "toast: No internet connection." }, Printed);

        // Passing null removes the variable, so the device reports a connection again.
        Environment.SetEnvironmentVariable("DEVICE_OFFLINE", null);
        await start.ContinueCommand.ExecuteAsync();
        Assert.IsType<LoginViewModel>(Navigation.Top);

        // With a saved session, Continue opens Main instead of Login. Navigation.Top is null after
        // Main closes, which shows that opening Main left nothing beneath it, not even the Login
        // screen opened just before.
        SettingsService.UserSession = "u1";
        await start.ContinueCommand.ExecuteAsync();
        WaitFor(() => Printed.Contains("loading closed: Loading..."));
        await Navigation.Close(Assert.IsType<MainViewModel>(Navigation.Top));
        Assert.Null(Navigation.Top);
    }

    [Fact]
    public async Task Login_RefusesEmptyWrongAndUnverifiedThenOpensMain()
    {
        await Navigation.Navigate<LoginViewModel>();
        var login = (LoginViewModel)Navigation.Top;
        // Empty email and password give only the toast, with no "Login..." loading lines around
        // it.
        await login.LoginCommand.ExecuteAsync();
        Assert.Equal("toast: Input your email and password.", Printed.Last());
        // A wrong password and an unverified account end the same way. The toast is followed by
        // the loading dialog closing, so the loading dialog opened before the sign-in attempt.
        foreach (var (email, password) in new[] { ("a@x.io", "bad"), ("b@x.io", "pw") })
        {
            (login.Email, login.Password) = (email, password);
            await login.LoginCommand.ExecuteAsync();
            Assert.Equal(new[] { "toast: Wrong email or password", $"loading closed: Login..." }, Printed.TakeLast(2));
        }

        // Clearing the buffer lets Take(2) start at this login attempt.
        Device.Printed.Clear();
        (login.Email, login.Password) = ("a@x.io", "pw");
        await login.LoginCommand.ExecuteAsync();
        // The loading dialog opens before Main appears. Its close is only required to happen
        // somewhere later, not at a fixed place.
        Assert.Equal(new[] { "loading: Login...", "screen: Main" }, Printed.Take(2));
        Assert.Contains("loading closed: Login...", Printed);
        WaitFor(() => Printed.Contains("loading closed: Loading..."));
        await Navigation.Close(Assert.IsType<MainViewModel>(Navigation.Top));
        Assert.Null(Navigation.Top);
    }

    /// <summary>The properties that the main screen has announced as changed since it opened.</summary>
    readonly List<string> _changed = new();

    /// <summary>
    /// The session has to be saved before Navigate, because Main loads the user's data when it
    /// opens. The handler is attached only after the "Loading..." dialog closes, so changes made
    /// during loading are not recorded in _changed.
    /// </summary>
    async Task<MainViewModel> OpenMain()
    {
        SettingsService.UserSession = "u1";
        await Navigation.Navigate<MainViewModel>();
        WaitFor(() => Printed.Contains("loading closed: Loading..."));
        Navigation.Top.PropertyChanged += (s, e) => _changed.Add(e.PropertyName);
        return (MainViewModel)Navigation.Top;
    }

    [Fact]
    public async Task Main_FetchesTheKeysMatchesTheScreenAndShowsTheBalance()
    {
        // DEVICE_SCREEN must be set before OpenMain, because the screen is matched while Main
        // loads.
        Environment.SetEnvironmentVariable("DEVICE_SCREEN", "720x1600");
        var main = await OpenMain();
        var crypto = Mvx.IoCProvider.Resolve<ICryptoService>();
        // The "x" key is awaited first; by then "k" and "i" are expected to be stored as well. The
        // expected text ties a balance of 900 to "00:03:00" left.
        WaitFor(() => crypto.GetValue("x") == "x1");
        Assert.Equal(("k1", "i1"), (crypto.GetValue("k"), crypto.GetValue("i")));
        Assert.Equal(("900 [Time to left: 00:03:00]", "720x1600", "Your resolution is: 720x1600", "500 ms", "START"),
            (main.Tokens, main.ResolutionText, main.ResolutionInfoText, main.FrequencyText, main.ButtonText));
    }

    [Fact]
    public async Task Main_KeepsTheSavedResolutionOnAnUnlistedScreenAndANegativeBalanceAsZero()
    {
        // Rewriting the backend file before Main opens makes the stored balance -5, and it is
        // shown as 0 with no time left.
        File.WriteAllText(Environment.GetEnvironmentVariable("FIREBASE_DATA"), Data.Replace("900", "-5"));
        Environment.SetEnvironmentVariable("DEVICE_SCREEN", "800x600");
        // 800x600 is not a listed resolution, so the saved 1812x2176 is kept rather than
        // overwritten.
        SettingsService.ResolutionType = ResolutionType.r1812x2176;
        var main = await OpenMain();
        Assert.Equal(("0 [Time to left: 00:00:00]", "1812x2176"), (main.Tokens, main.ResolutionText));
    }

    [Fact]
    public async Task Main_SavesTheTogglesAndScrollingNeedsTheAccessibilityService()
    {
        // Each toggle setter writes straight through to SettingsService.
        var main = await OpenMain();
        (main.IsVibrationEnabled, main.IsSoundEnabled) = (false, false);
        Assert.False(SettingsService.IsVibrationEnabled || SettingsService.IsSoundEnabled);

        // The app's accessibility service is not enabled, so turning scrolling on shows the
        // dialog. Pressing its positive button opens the Android accessibility settings. The
        // toggle stays off, yet IsMovingEnabled is already saved as true.
        main.IsScrollingEnabled = true;
        Assert.StartsWith("dialog: Accessibility: To ensure", Printed.Last(l => l.StartsWith("dialog")));
        AlertDialog.Showing.Press(true);
        Assert.Equal("intent: android.settings.ACCESSIBILITY_SETTINGS", Printed.Last());
        Assert.False(main.IsScrollingEnabled);
        Assert.True(SettingsService.IsMovingEnabled);

        // Android lists enabled accessibility services separated by colons. Once the app's moving
        // service is in that list, the same setter keeps the toggle on.
        Environment.SetEnvironmentVariable("DEVICE_ACCESSIBILITY", "a.b/a.b.C:mercenaryfinder.mobile/mercenaryfinder.mobile.MercenaryFinderMovingService");
        main.IsScrollingEnabled = true;
        Assert.True(main.IsScrollingEnabled);
    }

    [Fact]
    public async Task FrequencyScreen_MarksTheSavedValueAndMainFollowsThePick()
    {
        var main = await OpenMain();
        await main.FrequencyCommand.ExecuteAsync();
        var screen = (FrequencyViewModel)Navigation.Top;
        // The default saved frequency, 500, is the only item expected to be marked when the screen
        // opens.
        Assert.Contains(screen.FrequencyItems, x => x.IsSelected && x.Value == 500);
        // The item at index 5 has the value 1000. Picking it saves 1000 and Main shows it as "1
        // s", so Main reacts to the pick without being reopened.
        screen.SelectedFrequency = screen.FrequencyItems[5];
        Assert.Equal((1000, "1 s"), (SettingsService.Frequency, main.FrequencyText));
        Assert.Contains("FrequencyText", _changed);
        await screen.CloseCommand.ExecuteAsync();
        // Closing the frequency screen takes it off the stack and leaves the same Main instance on
        // top.
        Assert.Same(main, Navigation.Top);
        await main.FrequencyCommand.ExecuteAsync();
        // A new frequency screen marks exactly one item, now 1000, so the previous mark is not
        // carried over.
        Assert.Equal(new[] { 1000 }, ((FrequencyViewModel)Navigation.Top).FrequencyItems.Where(x => x.IsSelected).Select(x => x.Value));
    }

    [Fact]
    public async Task ResolutionScreen_MarksTheSavedValueAndMainFollowsThePick()
    {
        var main = await OpenMain();
        await main.ResolutionCommand.ExecuteAsync();
        var screen = (ResolutionViewModel)Navigation.Top;
        // 1080x2340 is the resolution expected to be saved before any pick.
        Assert.Contains(screen.ResolutionItems, x => x.IsSelected && x.Name == "1080x2340");
        // Index 0 is r720x1280. Selecting it saves the enum value and updates Main's
        // ResolutionText.
        screen.SelectedResolution = screen.ResolutionItems[0];
        Assert.Equal((ResolutionType.r720x1280, "720x1280"), (SettingsService.ResolutionType, main.ResolutionText));
        Assert.Contains("ResolutionText", _changed);
        await main.ResolutionCommand.ExecuteAsync();
        Assert.Equal(new[] { "720x1280" }, ((ResolutionViewModel)Navigation.Top).ResolutionItems.Where(x => x.IsSelected).Select(x => x.Name));
    }

    [Fact]
    public async Task Start_NeedsTokensAndAnAlertThenCapturesUntilStoppedOrOutOfTokens()
    {
        var main = await OpenMain();
        // A zero balance is refused before any other check.
        SettingsService.Tokens = 0;
        main.StartCommand.Execute();
        Assert.Equal("toast: You don't have enough tokens.", Printed.Last());
        // With both vibration and sound off, Start is refused even though the balance is 900.
        SettingsService.Tokens = 900;
        (main.IsVibrationEnabled, main.IsSoundEnabled) = (false, false);
        main.StartCommand.Execute();
        Assert.Equal("toast: For the detector to work, turn on vibration or sound.", Printed.Last());

        main.IsSoundEnabled = true;
        // _changed is cleared so the next assertion sees only the change caused by this Start.
        _changed.Clear();
        main.StartCommand.Execute();
        Assert.Equal("STOP", main.ButtonText);
        Assert.Contains("ButtonText", _changed);
        _changed.Clear();
        // A Tokens notification during capture shows that the balance is being spent. Its text
        // must already read 00:02:5x, a few seconds below the three minutes shown for 900.
        WaitFor(() => _changed.Contains("Tokens"));
        Assert.StartsWith($"{SettingsService.Tokens} [Time to left: 00:02:5", main.Tokens);
        main.StartCommand.Execute();
        Assert.Equal("START", main.ButtonText);
        // After the stop, the backend balance is expected to catch up with the local one.
        WaitFor(() => (int)Backend("database.users.u1.tokens") == SettingsService.Tokens);

        // The backend balance is cut to 5 while Main stays open. The next run has to stop by
        // itself and leave 0 both in the backend and on screen.
        File.WriteAllText(Environment.GetEnvironmentVariable("FIREBASE_DATA"), Data.Replace("900", "5"));
        main.StartCommand.Execute();
        WaitFor(() => !ScreenCaptureService.IsRunning);
        WaitFor(() => (int)Backend("database.users.u1.tokens") == 0);
        Assert.Equal(("START", "0 [Time to left: 00:00:00]"), (main.ButtonText, main.Tokens));
    }

    [Fact]
    public async Task Firebase_MapsTheSignInOutcomesAndKeepsTheBalance()
    {
        var firebase = Mvx.IoCProvider.Resolve<IFirebaseService>();
        // The three login failures map to Collision, OtherError and NoVerified, and none of them
        // leaves the service logged in.
        Assert.Equal(FirebaseResponse.Collision, await firebase.Login("c@x.io", "pw"));
        Assert.Equal(FirebaseResponse.OtherError, await firebase.Login("a@x.io", "bad"));
        Assert.Equal(FirebaseResponse.NoVerified, await firebase.Login("b@x.io", "pw"));
        Assert.False(firebase.IsLoggedIn);
        Assert.Equal(FirebaseResponse.Success, await firebase.Login("a@x.io", "pw"));
        Assert.Equal("u1", firebase.UserId);

        Assert.True(await firebase.StartBot());
        SettingsService.Tokens = 7;
        // UpdateTokens pushes the local balance of 7 to the user's backend record.
        Assert.True(await firebase.UpdateTokens());
        Assert.Equal(7, (int)Backend("database.users.u1.tokens"));
        // A key that does not exist gives null, not an exception.
        Assert.Null(await firebase.GetValue("none"));

        firebase.Logout();
        Assert.False(firebase.IsLoggedIn);
        // After logout, a session for u9 makes StartBot fail and leaves the local balance at 0.
        SettingsService.UserSession = "u9";
        Assert.False(await firebase.StartBot());
        Assert.Equal(0, SettingsService.Tokens);
    }
}
