/*
 * Main screen: on view creation it fetches missing keys, syncs scrolling and resolution with the
 * device, loads the token balance, and subscribes to setting-change messages, which it drops again
 * in ViewDestroy. Its text properties are computed from SettingsService on each read, so
 * refreshing a label only needs a property-changed event. The start command checks tokens and
 * alerts before raising StartButtonClick for the view to act on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MercenaryFinderMobile.Core.Service;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace MercenaryFinderMobile.Core.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        MvxSubscriptionToken updateFrequencyMessageToken, updateResolutionMessageToken, updateTokensMessageToken;

        IMvxAsyncCommand _frequencyCommand, _resolutionCommand, _logoutCommand;
        IMvxCommand _startCommand;
        /// <summary>
        /// Backing field for the scrolling toggle; true only while the accessibility service is on
        /// and the user chose scrolling.
        /// </summary>
        bool _isScrollingEnabled;

        public EventHandler StartButtonClick { get; set; }

        public MainViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // If any of the three values is empty, all three are fetched again.
            if (string.IsNullOrEmpty(cryptoService.GetValue("k")) || string.IsNullOrEmpty(cryptoService.GetValue("i")) || string.IsNullOrEmpty(cryptoService.GetValue("x")))
            {
                // Runs in the background; failures are swallowed, leaving the values empty until
                // the next time the view is created.
                Task.Run(async () =>
                {
                    try
                    {
                        cryptoService.SetValue("k", await firebaseService.GetValue("k"));
                        cryptoService.SetValue("i", await firebaseService.GetValue("i"));
                        cryptoService.SetValue("x", await firebaseService.GetValue("x"));
                    }
                    catch (Exception ex) { }
                });
            }


            // A saved choice counts only while the accessibility service is enabled, so the toggle
            // shows off otherwise.
            _isScrollingEnabled = helperService.IsMercenaryFinderMovingServiceEnabled && SettingsService.IsMovingEnabled;

            var screenSize = helperService.ScreenSize;
            // Matches names in Constants.ResolutionItems, e.g. a 1080 by 2340 screen finds
            // "1080x2340" and overrides the saved choice; an unlisted size keeps the saved choice.
            var model = Constants.ResolutionItems.FirstOrDefault(x => x.Name == $"{screenSize.Width}x{screenSize.Height}");

            if (model is not null)
            {
                SettingsService.ResolutionType = (ResolutionType)model.Value;
                RaisePropertyChanged(() => ResolutionText);
            }

            Task.Run(async () =>
            {
                using (loaderService.Loading("Loading...", null, null, true))
                {
                    int v = await firebaseService.GetTokens();
                    // A negative balance from the backend is stored as 0.
                    SettingsService.Tokens = v < 0 ? 0 : v;
                    // The loading dialog stays up until the balance is saved and the label
                    // refreshed.
                    await RaisePropertyChanged(() => Tokens);
                }
            });

            updateFrequencyMessageToken = mesenger.Subscribe<UpdateFrequencyMessage>((msg) =>
            {
                RaisePropertyChanged(() => FrequencyText);
            });

            updateResolutionMessageToken = mesenger.Subscribe<UpdateResolutionMessage>((msg) =>
            {
                RaisePropertyChanged(() => ResolutionText);
            });

            updateTokensMessageToken = mesenger.Subscribe<UpdateTokensMessage>((msg) =>
            {
                RaisePropertyChanged(() => Tokens);
            });
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {         
            mesenger.Unsubscribe<UpdateFrequencyMessage>(updateFrequencyMessageToken);
            mesenger.Unsubscribe<UpdateResolutionMessage>(updateResolutionMessageToken);
            mesenger.Unsubscribe<UpdateTokensMessage>(updateTokensMessageToken);

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Raises change events for the token text and button label so a bound view re-reads them,
        /// e.g. after the capture service starts or stops.
        /// </summary>
        public void OnResume()
        {
            RaisePropertyChanged(() => Tokens);
            RaisePropertyChanged(() => ButtonText);
        }

        public IMvxAsyncCommand FrequencyCommand => _frequencyCommand ?? (_frequencyCommand = new MvxAsyncCommand(async () =>
        {
            await NavigationService.Navigate<FrequencyViewModel>();
        }));

        public IMvxAsyncCommand ResolutionCommand => _resolutionCommand ?? (_resolutionCommand = new MvxAsyncCommand(async () =>
        {
            await NavigationService.Navigate<ResolutionViewModel>();
        }));


        public IMvxCommand StartCommand => _startCommand ?? (_startCommand = new MvxCommand(() =>
        {
            // Start needs a positive balance and sound or vibration on; otherwise a toast explains
            // and no event is raised.
            if (SettingsService.Tokens <= 0)
            {
                ShowToast("You don't have enough tokens.");
                return;
            }

            if (!SettingsService.IsSoundEnabled && !SettingsService.IsVibrationEnabled)
            {
                ShowToast("For the detector to work, turn on vibration or sound.");
                return;
            }

            StartButtonClick?.Invoke(this, EventArgs.Empty);
        }));

        public IMvxAsyncCommand LogoutCommand => _logoutCommand ?? (_logoutCommand = new MvxAsyncCommand(async () =>
        {
            firebaseService.Logout();
            // Clearing the back stack stops Back from reaching the signed-in screens.
            await NavigationService.Navigate<StartViewModel>(Common.ClearBackStackBundle);
        }));

        /// <summary>
        /// Values under 1000 show as milliseconds, e.g. 500 gives "500 ms"; anything else, which in
        /// the list means 1000, gives "1 s".
        /// </summary>
        string GetFrequencyText(int value)
        {
            if (value < 1000)
                return $"{value} ms";
            else
                return $"1 s";
        }

        public string ResolutionInfoText
        {
            get
            {
                var screenSize = helperService.ScreenSize;

                return $"Your resolution is: {screenSize.Width}x{screenSize.Height}";
            }
        }

        public string ResolutionText
        {
            // Maps the stored enum back to its label by value, e.g. r1080x2340 (2) gives
            // "1080x2340".
            get => Constants.ResolutionItems.FirstOrDefault(x => x.Value == (int)SettingsService.ResolutionType).Name;
        }

        public string FrequencyText
        {
            get => GetFrequencyText(Constants.FrequencyItems.FirstOrDefault(x => x.Value == SettingsService.Frequency).Value);
        }

        public string ButtonText
        {
            get => helperService.IsScreenCaptureServiceRunning ? "STOP" : "START";
        }

        public string Tokens
        {
            get
            {
                // Five tokens buy one second of run time, using integer division: 900 tokens give
                // 180 s and "900 [Time to left: 00:03:00]".
                var timeLeft = TimeSpan.FromSeconds(SettingsService.Tokens / 5);               
                return SettingsService.Tokens.ToString()  + " [Time to left: " +   timeLeft.ToString(@"hh\:mm\:ss") + "]";              
            }          
        }

        public bool IsVibrationEnabled
        {
            get => SettingsService.IsVibrationEnabled;
            set => SettingsService.IsVibrationEnabled = value;
        }

        public bool IsSoundEnabled
        {
            get => SettingsService.IsSoundEnabled;
            set => SettingsService.IsSoundEnabled = value;
        }

        /// <summary>
        /// Setting it always saves the user's choice, even when the accessibility service is off.
        /// </summary>
        public bool IsScrollingEnabled
        {
            get => _isScrollingEnabled;
            set
            {
                SettingsService.IsMovingEnabled = value;
                // Turning it on without the service shows a prompt to open accessibility settings
                // and snaps the toggle back to off by raising the change; the saved choice stays
                // on, so it takes effect once the service is enabled and the view is created
                // again.
                if (value && !helperService.IsMercenaryFinderMovingServiceEnabled)
                {
                    popupService.ShowPopup("Accessibility", "To ensure the map scrolling works properly, you need to enable the 'Mercenary Finder' in the accessibility settings. Click 'OK' to go to the accessibility settings.", "OK", () => helperService.OpenAccessibilitySettings(), "CANCEL", () => { });
                    _isScrollingEnabled = false;
                    RaisePropertyChanged(() => IsScrollingEnabled);
                }
                else
                    SetProperty(ref _isScrollingEnabled, value);
            }
        }
    }
}
