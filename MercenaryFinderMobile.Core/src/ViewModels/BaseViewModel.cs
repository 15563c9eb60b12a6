/*
 * Shared base for the app's view models: it resolves the common services once from the container,
 * runs a delayed device check when a view appears, and adds toast, snackbar and close helpers; a
 * generic subclass adds a typed navigation parameter that is kept when state is saved.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MercenaryFinderMobile.Core.Service;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross;
using MvvmCross.ViewModels;

namespace MercenaryFinderMobile.Core.ViewModels
{
    public abstract class BaseViewModel : MvxNavigationViewModel
    {
        /// <summary>
        /// Resolved in the constructor, so the container setup in App must have run before any view
        /// model is built.
        /// </summary>
        public readonly IPopupService popupService;
        public readonly IHelperService helperService;
        public readonly ICryptoService cryptoService;
        public readonly IUserDialogs loaderService;
        public readonly IFirebaseService firebaseService;
        public readonly IMvxMessenger mesenger;
        public readonly ILogger logger;
        public string TAG => this.GetType().Name;
        IMvxAsyncCommand _closeCommand;

        public EventHandler HideKeyboardEvent { get; set; }

        public BaseViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
            popupService = Mvx.IoCProvider.Resolve<IPopupService>();
            helperService = Mvx.IoCProvider.Resolve<IHelperService>();
            cryptoService = Mvx.IoCProvider.Resolve<ICryptoService>();
            loaderService = Mvx.IoCProvider.Resolve<IUserDialogs>();
            firebaseService = Mvx.IoCProvider.Resolve<IFirebaseService>();
            mesenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            // The category is the concrete type's name, e.g. "MainViewModel", matching TAG.
            logger = logProvider.CreateLogger(GetType().Name);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // Runs off the UI thread after a random wait of 5 to 10 seconds; a rooted or debugged
            // result, or any exception in the check, ends the process.
            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(new Random().Next(5000, 10000));

                    if (helperService.IsRooted || helperService.IsDebugged)
                        System.Environment.Exit(0);
                }
                catch
                {
                    System.Environment.Exit(0);
                }
            });
        }

        public void ShowSnackbar(object view, string message, int lengthIndefinite, string actionText, Action action = null)
        {
            popupService.ShowSnackBar(view, message, lengthIndefinite, actionText, action);
        }

        public void ShowToast(string message, bool isLongToast = false)
        {
            popupService.ShowToast(message, isLongToast);
        }

        /// <summary>
        /// Built on first access and then reused, so bindings get the same command each time.
        /// </summary>
        public IMvxAsyncCommand CloseCommand => _closeCommand ?? (_closeCommand = new MvxAsyncCommand(async () =>
        {
            await base.NavigationService.Close(this);
        }));
    }

    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter> where TParameter : class
    {
        TParameter _parameter;
        public TParameter Parameter
        {
            get { return _parameter; }
            set
            {
                _parameter = value;
                RaisePropertyChanged(() => Parameter);
            }
        }

        protected BaseViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        /// <summary>
        /// A null parameter is ignored, leaving Parameter unchanged and SpecificPrepare uncalled.
        /// </summary>
        public void Prepare(TParameter parameter = null)
        {
            if (parameter != null)
            {
                Parameter = parameter;
                SpecificPrepare(parameter);
            }
        }

        /// <summary>
        /// Subclasses override this to react to the parameter; it runs after Parameter is set.
        /// </summary>
        public virtual void SpecificPrepare(TParameter parameter)
        {
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            // Saves only when a parameter exists, as the type name plus the parameter serialized
            // to JSON.
            if (Parameter != null)
            {
                bundle.Data["ViewModelType"] = this.GetType().ToString();
                bundle.Data["Parameter"] = Newtonsoft.Json.JsonConvert.SerializeObject(Parameter);
            }
        }

        /// <summary>
        /// Fire-and-forget runner: Task.Yield lets the caller return before the work starts, and
        /// any exception is logged rather than rethrown, so it cannot escape the async void.
        /// </summary>
        protected async void RunAsyncTaskInVoid(Func<Task> myTask)
        {
            try
            {
                await Task.Yield();
                await myTask.Invoke();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, ex.Message);
            }
        }        
    }
}
