/*
 * Entry screen: it starts a delayed package check in the background, skips straight to the main
 * screen when a session exists, and otherwise lets Continue choose between login and main once the
 * device is online.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MercenaryFinderMobile.Core.Service;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json.Linq;

namespace MercenaryFinderMobile.Core.ViewModels
{
    public class StartViewModel : BaseViewModel
    {
        IMvxAsyncCommand _continueCommand;
        public StartViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Not awaited, so navigation proceeds; after 5 to 10 seconds a failed check against
            // the stored value "x" ends the process.
            Task.Run(async () =>
            {
                await Task.Delay(new Random().Next(5000, 10000));
                if (!helperService.VerifyApkIntegrity(cryptoService.GetValue("x")))
                    Environment.Exit(0);
            });

            if (firebaseService.IsLoggedIn)
                await NavigationService.Navigate<MainViewModel>(Common.ClearBackStackBundle);
        }


        public IMvxAsyncCommand ContinueCommand => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
        {
            // Without a connection the user only gets a toast and stays on this screen.
            if (!helperService.IsConnected)
            {
                ShowToast("No internet connection.");
                return;
            }

            // Both routes to MainViewModel clear the back stack so Back cannot return here.
            if (!firebaseService.IsLoggedIn)
            {
                await NavigationService.Navigate<LoginViewModel>();
            }
            else
            {
                await NavigationService.Navigate<MainViewModel>(Common.ClearBackStackBundle);
            }
        }));
    }
}
