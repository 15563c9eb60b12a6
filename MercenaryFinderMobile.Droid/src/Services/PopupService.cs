/*
 * Shows Material-styled dialogs, toasts and snackbars on whichever activity is current. Every
 * public method looks up the current activity, then builds and shows its UI inside RunOnUiThread,
 * so callers may invoke it from any thread. Each dialog gets the shared OnShowListener, which
 * recolours the positive and negative buttons once the dialog is on screen. List dialogs pass item
 * names through GetHtmlText and write the user's choices straight back into the caller's model
 * objects. Their save and cancel callbacks therefore only signal which button closed the dialog.
 * The single toast field lets a new toast replace the one still showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Android.Content;
using Android.Content.Res;
using Android.Widget;
using Google.Android.Material.Dialog;
using Google.Android.Material.Snackbar;
using MercenaryFinderMobile.Core.Model;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace MercenaryFinderMobile.Droid.Services;

public class PopupService : Core.Service.IPopupService
{
    /// <summary>
    /// Resolved on every read, so it reflects the activity in front at that moment; the methods
    /// below query the current activity directly as well.
    /// </summary>
    public Android.App.Activity Context => Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

    public string TAG => GetType().Name;

    #region ShowPopup

    public void ShowPopup(string title, string content, string firstButtonText, Action firstButtonAction,
        string secondButtonText, Action secondButtonAction, bool isCancelable = true)
    {
        try
        {
            var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;


            // Building and showing the dialog happen on the UI thread; only the lookup of the
            // activity runs on the caller's thread.
            context.RunOnUiThread(() =>
            {
                // With isCancelable false the dialog ignores back presses and outside taps, so
                // only a button closes it.
                AlertDialog.Builder builder = new MaterialAlertDialogBuilder(context,
                        Resource.Style.ThemeOverlay_App_MaterialAlertDialog_NT)
                    .SetTitle(title)
                    .SetMessage(content)
                    .SetPositiveButton(firstButtonText,
                        (s, e) => { firstButtonAction.Invoke(); })
                    .SetCancelable(isCancelable);

                // The negative button is added only when its text is non-empty and its action is
                // set; otherwise the dialog has a single button.
                if (!string.IsNullOrEmpty(secondButtonText) && secondButtonAction != null)
                {
                    builder.SetNegativeButton(secondButtonText,
                        (s, e) => { secondButtonAction.Invoke(); });
                }

                var dialog = builder.Create();
                // Button colours are applied in the listener because GetButton returns null until
                // the dialog has been shown.
                dialog.SetOnShowListener(new OnShowListener(dialog));
                dialog.Show();
            });
        }
        catch (Exception e)
        {
        }
    }

    #endregion

    private Toast toast;

    public void ShowToast(string message, bool isLongDuration = false)
    {
        try
        {
            var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            context.RunOnUiThread(() =>
            {
                // Cancelling the previous toast before making a new one makes rapid calls replace
                // each other instead of queueing; reading and writing the field only on the UI
                // thread keeps that sequence ordered.
                toast?.Cancel();
                toast = Toast.MakeText(context, message,
                    isLongDuration ? ToastLength.Long : ToastLength.Short);
                toast.Show();
            });
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// view must be an Android View or the cast throws; lengthIndefinite is passed straight to
    /// Snackbar.Make as the duration, so any Snackbar length constant or a millisecond count works.
    /// </summary>
    public void ShowSnackBar(object view, string message, int lengthIndefinite, string actionText = "",
        Action action = null)
    {
        try
        {
            var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            context.RunOnUiThread(() =>
            {
                var snackbar = Snackbar.Make((Android.Views.View)view, message, lengthIndefinite);
                // The action button appears only when an action is given, and it is labelled with
                // actionText.
                if (action != null)
                {
                    snackbar.SetAction(actionText, s => { action.Invoke(); });
                }

                snackbar.Show();
            });
        }
        catch (Exception e)
        {
        }
    }

    public void ShowCheckBoxPopup(string title, List<CheckBoxModel> filters, Action actionSave, Action actionCancel)
    {
        try
        {
            var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            context.RunOnUiThread(() =>
            {
                AlertDialog.Builder builder = new MaterialAlertDialogBuilder(context,
                        Resource.Style.ThemeOverlay_App_MaterialAlertDialog_NT)
                    .SetTitle(title)
                    .SetMultiChoiceItems(filters.Select(x => GetHtmlText(x.Name)).ToArray(),
                        filters.Select(x => x.IsChecked).ToArray(),
                        (s, e) => { filters.ElementAt(e.Which).IsChecked = e.IsChecked; })
                    .SetPositiveButton("OK", (s, e) => { actionSave.Invoke(); })
                    .SetNegativeButton("Cancel", (s, e) => { actionCancel.Invoke(); });


                var dialog = builder.Create();
                dialog.SetOnShowListener(new OnShowListener(dialog));
                dialog.Show();
            });
        }
        catch (Exception e)
        {
        }
    }

    public void ShowRadioGroupPopup(string title, List<RadioModel> items, Action actionSave, Action actionCancel)
    {
        try
        {
            var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            context.RunOnUiThread(() =>
            {
                AlertDialog.Builder builder = new MaterialAlertDialogBuilder(context,
                        Resource.Style.ThemeOverlay_App_MaterialAlertDialog_NT)
                    .SetTitle(title)
                    .SetSingleChoiceItems(items.Select(x => GetHtmlText(x.Name)).ToArray(),
                        items.FindIndex(x => x.IsSelected),
                        (s, e) =>
                        {
                            // Clearing every flag before setting the tapped one keeps exactly one
                            // item selected; for example, tapping row 2 when row 0 was selected
                            // leaves only items[2].IsSelected true.
                            for (var i = 0; i < items.Count; i++)
                            {
                                items[i].IsSelected = false;
                            }

                            items.ElementAt(e.Which).IsSelected = true;
                        })
                    .SetPositiveButton("OK", (s, e) => { actionSave.Invoke(); })
                    .SetNegativeButton("Cancel", (s, e) => { actionCancel.Invoke(); });


                var dialog = builder.Create();
                dialog.SetOnShowListener(new OnShowListener(dialog));
                dialog.Show();
            });
        }
        catch (Exception e)
        {
        }
    }

    #region HTML

    /// <summary>
    /// Wraps the text in a font tag with a fixed colour; the text is inserted unescaped, so any
    /// markup in a name is rendered as HTML.
    /// </summary>
    private Android.Text.ISpanned GetHtmlText(string text)
    {
        // From API 24 the overload with ModeLegacy is used; older devices only have the
        // single-argument FromHtml.
        if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
        {
            return Android.Text.Html.FromHtml("<font color='" + "#4B2727" + "'>" + text + "</font>",
                Android.Text.FromHtmlOptions.ModeLegacy);
        }

        return Android.Text.Html.FromHtml("<font color='" + "#4B2727" + "'>" + text + "</font>");
    }

    #endregion

    /// <summary>
    /// Colours the dialog's buttons when it appears and, when an EditText is supplied, prepares
    /// that field for typing.
    /// </summary>
    private class OnShowListener : Java.Lang.Object, IDialogInterfaceOnShowListener
    {
        private readonly AlertDialog _alertDialog;
        private readonly EditText _editText;

        public OnShowListener(AlertDialog alertDialog, EditText editText = null)
        {
            _alertDialog = alertDialog;
            _editText = editText;
        }

        public void OnShow(IDialogInterface dialog)
        {
            var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            // Either button may be absent, for example in ShowPopup without a second button, hence
            // the null checks below.
            var positiveButton = _alertDialog.GetButton((int)DialogButtonType.Positive);
            var negativeButton = _alertDialog.GetButton((int)DialogButtonType.Negative);
            var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)context.GetSystemService(Android.Content.Context
                .InputMethodService);
            if (positiveButton != null)
            {
                positiveButton.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(
                    AndroidX.Core.Content.ContextCompat.GetColor(context, Resource.Color.dark_yellow))));
            }

            if (negativeButton != null)
            {
                negativeButton.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(
                    AndroidX.Core.Content.ContextCompat.GetColor(context, Resource.Color.red_danger))));
            }

            // Giving the field focus, moving the caret to the end of the existing text and
            // requesting the keyboard implicitly let the user continue typing straight away.
            if (_editText != null)
            {
                _editText.RequestFocus();
                _editText.SetSelection(_editText.Text.Length);
                inputMethodManager.ShowSoftInput(_editText, Android.Views.InputMethods.ShowFlags.Implicit);
            }
        }
    }
}
