/*
 * Sign-in screen: it checks that both fields are filled, asks the backend to log in under a
 * loading dialog, and on success opens the main screen with the back stack cleared.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace MercenaryFinderMobile.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        IMvxAsyncCommand _loginCommand;

        string _email;
        string _password;

        public LoginViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public IMvxAsyncCommand LoginCommand => _loginCommand ?? (_loginCommand = new MvxAsyncCommand(async () =>
        {
            if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
            {
                ShowToast("Input your email and password.");
                return;
            }

            // Disposing the handle closes the dialog once navigation or the error toast is done.
            using (loaderService.Loading("Login...", null, null, true))
            {
                FirebaseResponse response = await firebaseService.Login(Email, Password);
                // Any result other than Success, including Collision or NoVerified, shows the same
                // message.
                if (response == FirebaseResponse.Success)
                {
                    // Clearing the back stack keeps Back from returning to the login screen.
                    await NavigationService.Navigate<MainViewModel>(Common.ClearBackStackBundle);
                }
                else
                    ShowToast("Wrong email or password");
            }         
        }));


        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }


        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }
    }
}
