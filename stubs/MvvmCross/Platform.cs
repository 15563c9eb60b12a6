/*
 * Stand-in for MvvmCross's Android platform: the setup base that registers the app's Setup
 * services, the messenger, navigation and logging, then runs App.Initialize; the application base
 * that Android starts, which runs the setup and the app start; and the activity base for views.
 */
using System.Reflection;
using Android;
using Android.App;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidSetup<TApplication> where TApplication : IMvxApplication, new()
    {
        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
        }

        /// <summary>Starts from a fresh container, so each call sets the app up anew.</summary>
        public void Initialize()
        {
            var iocProvider = Mvx.IoCProvider = new MvxIoCContainer();
            Device.AppAssembly = GetType().Assembly;
            InitializeFirstChance(iocProvider);
            iocProvider.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            iocProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            iocProvider.RegisterSingleton<ILoggerFactory>(new LoggerFactory());
            new TApplication().Initialize();
        }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    using MvvmCross.Platforms.Android.Core;

    public abstract class MvxAndroidApplication<TSetup, TApplication> : Application
        where TSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : IMvxApplication, new()
    {
        public override void OnCreate()
        {
            base.OnCreate();
            new TSetup().Initialize();
            Mvx.IoCProvider.Resolve<IMvxAppStart>().Start().GetAwaiter().GetResult();
        }
    }

    public abstract class MvxActivity : Activity
    {
        public IMvxViewModel ViewModel { get; set; }

        internal void Show(IMvxViewModel viewModel)
        {
            ViewModel = viewModel;
            Launch();
        }
    }

    public abstract class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel => (TViewModel)base.ViewModel;
    }
}
