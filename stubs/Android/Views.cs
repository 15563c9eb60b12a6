/*
 * Stand-in for Android's views, widgets, AndroidX and Material on the stand-in device: toasts,
 * snackbars and dialogs print what they show; the dialog last shown can be pressed or picked;
 * ContextCompat reads colours from the app's Resources/values files by the ids of its Resource class.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android;
using Android.Content;
using Android.Content.Res;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Android.Views
{
    public class View
    {
        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2
    }

    public class MotionEvent
    {
        public MotionEventActions Action { get; private set; }
        public float RawX { get; private set; }
        public float RawY { get; private set; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent { Action = action, RawX = x, RawY = y };
    }

    public class WindowManagerLayoutParams
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    public interface IWindowManager
    {
        void UpdateViewLayout(View view, WindowManagerLayoutParams layoutParams);
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags
    {
        Implicit = 1
    }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
    }
}

namespace Android.Text
{
    public interface ISpanned
    {
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0
    }

    public static class Html
    {
        class Spanned : ISpanned
        {
            public string Text { get; set; }
            public override string ToString() => Text;
        }

        public static ISpanned FromHtml(string source, FromHtmlOptions flags = FromHtmlOptions.ModeLegacy) =>
            new Spanned { Text = Regex.Replace(source, "<[^>]*>", "") };
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        string _text;
        bool _showing;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };

        public void Show()
        {
            _showing = true;
            Device.Print($"toast: {_text}");
        }

        public void Cancel()
        {
            if (_showing)
                Device.Print($"toast cancelled: {_text}");
            _showing = false;
        }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public ColorStateList TextColors { get; private set; }

        public void SetTextColor(ColorStateList colors) => TextColors = colors;

        public override string ToString() =>
            TextColors == null ? $"[{Text}]" : $"[{Text} #{TextColors.DefaultColor:X8}]";
    }

    public class EditText : View
    {
        public string Text { get; set; } = "";
        public bool RequestFocus() => true;
        public void SetSelection(int index)
        {
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id)
        {
            var hex = Device.ResourceValue("color", id).TrimStart('#');
            return (int)(Convert.ToUInt32(hex, 16) | (hex.Length == 6 ? 0xFF000000 : 0));
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AlertDialog : IDialogInterface
    {
        string _title, _message;
        bool _cancelable = true;
        ISpanned[] _items;
        bool[] _checked;
        int _selected = -1;
        EventHandler<DialogClickEventArgs> _onPick;
        EventHandler<DialogMultiChoiceClickEventArgs> _onCheck;
        (Button Button, EventHandler<DialogClickEventArgs> Handler) _positive, _negative;
        IDialogInterfaceOnShowListener _onShow;

        /// <summary>The dialog on screen, which the device's user can press or pick in.</summary>
        public static AlertDialog Showing { get; private set; }

        public class Builder
        {
            readonly AlertDialog _dialog = new AlertDialog();

            public Builder SetTitle(string title) => Set(() => _dialog._title = title);
            public Builder SetMessage(string message) => Set(() => _dialog._message = message);
            public Builder SetCancelable(bool cancelable) => Set(() => _dialog._cancelable = cancelable);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                Set(() => _dialog._positive = (new Button { Text = text }, handler));

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) =>
                Set(() => _dialog._negative = (new Button { Text = text }, handler));

            public Builder SetMultiChoiceItems(ISpanned[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler) =>
                Set(() => (_dialog._items, _dialog._checked, _dialog._onCheck) = (items, checkedItems, handler));

            public Builder SetSingleChoiceItems(ISpanned[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) =>
                Set(() => (_dialog._items, _dialog._selected, _dialog._onPick) = (items, checkedItem, handler));

            public AlertDialog Create() => _dialog;

            Builder Set(Action set)
            {
                set();
                return this;
            }
        }

        public Button GetButton(int whichButton) => whichButton switch
        {
            (int)DialogButtonType.Positive => _positive.Button,
            (int)DialogButtonType.Negative => _negative.Button,
            _ => null
        };

        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => _onShow = listener;

        public void Show()
        {
            Showing = this;
            _onShow?.OnShow(this);
            Print();
        }

        void Print()
        {
            Device.Print($"dialog: {_title}" + (_message == null ? "" : $": {_message}") + (_cancelable ? "" : " (not cancelable)"));
            for (var i = 0; i < (_items?.Length ?? 0); i++)
                Device.Print($"  {i}. {(_checked?[i] ?? i == _selected ? "(x)" : "( )")} {_items[i]}");
            Device.Print("  " + string.Join(" ", new[] { _positive.Button, _negative.Button }.Where(b => b != null)));
        }

        /// <summary>Presses the positive or negative button, which closes the dialog.</summary>
        public void Press(bool positive)
        {
            var (button, handler) = positive ? _positive : _negative;
            if (button == null)
                return;
            Showing = null;
            handler?.Invoke(this, new DialogClickEventArgs { Which = positive ? -1 : -2 });
        }

        /// <summary>Taps an item: a check box toggles, a radio button becomes the one selected.</summary>
        public void Pick(int which)
        {
            if (_checked != null)
            {
                _checked[which] = !_checked[which];
                _onCheck?.Invoke(this, new DialogMultiChoiceClickEventArgs { Which = which, IsChecked = _checked[which] });
            }
            else if (_onPick != null)
            {
                _selected = which;
                _onPick(this, new DialogClickEventArgs { Which = which });
            }
            Print();
        }
    }
}

namespace Google.Android.Material.Dialog
{
    public class MaterialAlertDialogBuilder : AndroidX.AppCompat.App.AlertDialog.Builder
    {
        public MaterialAlertDialogBuilder(Context context, int overrideThemeResId)
        {
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar
    {
        public const int LengthIndefinite = -2;

        string _text, _actionText;

        public static Snackbar Make(View view, string text, int duration) => new Snackbar { _text = text };

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            _actionText = text;
            return this;
        }

        public void Show() => Device.Print($"snackbar: {_text}" + (_actionText == null ? "" : $" [{_actionText}]"));
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        public static Android.App.Activity CurrentActivity { get; set; } = new Android.App.Activity();
    }

    public static class AppInfo
    {
        public static string VersionString => Device.VersionName;
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess
    {
        None = 1,
        Internet = 4
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Device.Offline ? NetworkAccess.None : NetworkAccess.Internet;
    }
}
