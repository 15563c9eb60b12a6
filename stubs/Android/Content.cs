/*
 * Stand-in for Android's application model on the stand-in device: Context, Activity, Service,
 * Application, Intent, Resources and the settings provider. RunOnUiThread runs the action at once,
 * StartActivity prints the intent, a request for a result (the screen-capture request) is granted,
 * and services run in-process.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Media.Projection;
using Android.OS;
using Android.Util;
using Android.Views.InputMethods;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public class Handler
    {
    }

    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }

    public enum BuildVersionCodes
    {
        N = 24,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        string _text;

        public static Uri Parse(string text) => new Uri { _text = text };
        public override string ToString() => _text;
    }
}

namespace Android.Util
{
    public enum DisplayMetricsDensity
    {
        Xxhigh = 480
    }

    public class DisplayMetrics
    {
        public int WidthPixels => Device.Screen.Width;
        public int HeightPixels => Device.Screen.Height;
        public DisplayMetricsDensity DensityDpi => (DisplayMetricsDensity)Device.DensityDpi;
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public int GetIdentifier(string name, string defType, string defPackage) =>
            defPackage == Device.PackageName ? Device.ResourceId(defType, name) : 0;
    }

    public class ColorStateList
    {
        public int DefaultColor { get; private set; }

        public static ColorStateList ValueOf(Graphics.Color color) => new ColorStateList { DefaultColor = color.ToArgb() };
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionAccessibilitySettings = "android.settings.ACCESSIBILITY_SETTINGS";

        public static class Secure
        {
            public const string EnabledAccessibilityServices = "enabled_accessibility_services";

            public static string GetString(ContentResolver resolver, string name) =>
                name == EnabledAccessibilityServices ? Device.EnabledAccessibilityServices : null;
        }
    }
}

namespace Android.Content
{
    public class ContentResolver
    {
    }

    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string MediaProjectionService = "media_projection";

        public Resources Resources { get; } = new Resources();
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public string PackageName => Device.PackageName;
        /// <summary>The package file: the app's assembly.</summary>
        public string PackageCodePath => Device.AppAssembly.Location;

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            InputMethodService => new InputMethodManager(),
            MediaProjectionService => new MediaProjectionManager(),
            _ => null
        };

        public virtual void StartActivity(Intent intent) => Device.Print($"intent: {intent}");

        public void StartService(Intent intent)
        {
            App.Service service;
            lock (Device.RunningServices)
            {
                if (!Device.RunningServices.TryGetValue(intent.Component, out service))
                    Device.RunningServices[intent.Component] = service = (App.Service)Activator.CreateInstance(intent.Component);
            }
            Device.Print($"service started: {intent.Component.Name}");
            service.OnStartCommand(intent, App.StartCommandFlags.None, 1);
        }

        public void StartForegroundService(Intent intent) => StartService(intent);

        public bool StopService(Intent intent)
        {
            App.Service service;
            lock (Device.RunningServices)
                if (!Device.RunningServices.Remove(intent.Component, out service))
                    return false;
            Device.Print($"service stopped: {intent.Component.Name}");
            service.OnDestroy();
            return true;
        }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent(string action = null, Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public string Action { get; }
        public Net.Uri Data { get; }
        public Type Component { get; }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);
        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var value) ? (int)value : defaultValue;
        public Java.Lang.Object GetParcelableExtra(string name) => _extras.GetValueOrDefault(name) as Java.Lang.Object;

        Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        public override string ToString() =>
            string.Join(" ", Action ?? Component?.Name, Data, string.Join(" ", _extras)).Trim();
    }

    public interface IDialogInterface
    {
    }

    public interface IDialogInterfaceOnShowListener
    {
        void OnShow(IDialogInterface dialog);
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2
    }

    public class DialogClickEventArgs : EventArgs
    {
        public int Which { get; set; }
    }

    public class DialogMultiChoiceClickEventArgs : DialogClickEventArgs
    {
        public bool IsChecked { get; set; }
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public enum StartCommandFlags
    {
        None = 0
    }

    public enum StartCommandResult
    {
        NotSticky = 2
    }

    public class Application : Context
    {
        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        public void RunOnUiThread(Action action) => action();

        /// <summary>The device grants the request and comes back to this activity.</summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.Print($"intent: {intent} (granted)");
            OnActivityResult(requestCode, Result.Ok, new Intent());
            OnResume();
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity = this;
        }

        protected virtual void OnResume()
        {
        }

        internal void Launch()
        {
            OnCreate(null);
            OnResume();
        }
    }

    public abstract class Service : Context
    {
        public abstract IBinder OnBind(Intent intent);

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) =>
            StartCommandResult.NotSticky;

        public virtual void OnDestroy()
        {
        }

        /// <summary>Stops this instance only; one already stopped leaves a newer start of its class running.</summary>
        public void StopSelf()
        {
            lock (Device.RunningServices)
                if (Device.RunningServices.GetValueOrDefault(GetType()) != this)
                    return;
            StopService(new Intent(this, GetType()));
        }
    }
}
