/*
 * Registers services with the MvvmCross container at start-up so view models can resolve them by
 * interface.
 */
using MercenaryFinderMobile.Core.Service;
using MvvmCross.IoC;
using MvvmCross;
using MvvmCross.ViewModels;
using Acr.UserDialogs;

namespace MercenaryFinderMobile.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // Each matching class becomes one shared instance, built on first resolve.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);

            RegisterAppStart<ViewModels.StartViewModel>();
        }
    }
}
