/*
 * Declares the platform helper and popup contracts that view models call into, and the
 * ResolutionType enum shared by settings and the resolution list.
 */
using System.Collections.Generic;
using MercenaryFinderMobile.Core.Model;

namespace MercenaryFinderMobile.Core.Service
{

    public interface IHelperService
    {
        string VersionName { get; }
        bool IsConnected { get; }
        (int Width, int Height) ScreenSize { get; }
        bool IsMercenaryFinderMovingServiceEnabled { get; }
        bool IsScreenCaptureServiceRunning { get; }
        bool IsRooted { get; }
        bool IsDebugged { get; }

        void OpenUrl(string url);
        void SendMail(string email, string subject, string text = "");
        void OpenAccessibilitySettings();
        /// <summary>
        /// Takes the value stored under "x" in the crypto store; a false result makes
        /// StartViewModel end the process.
        /// </summary>
        bool VerifyApkIntegrity(string value);
    }

    public interface IPopupService
    {
        void ShowPopup(string title, string content, string firstButtonText, System.Action firstButtonAction, string secondButtonText = null, System.Action secondButtonAction = null, bool isCancelable = true);
        void ShowToast(string message, bool isLongToastLength = false);
        void ShowSnackBar(object view, string message, int lengthIndefinite, string actionText = "", System.Action action = null);
        void ShowCheckBoxPopup(string title, List<CheckBoxModel> items, System.Action actionSave, System.Action actionCancel);
        void ShowRadioGroupPopup(string title, List<RadioModel> items, System.Action actionSave, System.Action actionCancel);
    }
}

namespace MercenaryFinderMobile.Core
{
    /// <summary>
    /// Member order fixes the ints saved in settings and used as values in
    /// Constants.ResolutionItems, so reordering or inserting members changes saved choices.
    /// </summary>
    public enum ResolutionType
    {
        r720x1280,
        r720x1600,
        r1080x2340,
        r1812x2176
    }
}
