/*
 * Registers the Android implementations of the platform services before App.Initialize runs.
 */
using MercenaryFinderMobile.Core;
using MercenaryFinderMobile.Core.Service;
using MercenaryFinderMobile.Droid.Services;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Core;

namespace MercenaryFinderMobile.Droid;

public class Setup : MvxAndroidSetup<App>
{
    protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
    {
        // The base call runs first; each service is then registered as one shared instance, so
        // every resolve of an interface returns the same object.
        base.InitializeFirstChance(iocProvider);
        iocProvider.RegisterSingleton<IPopupService>(new PopupService());
        iocProvider.RegisterSingleton<IHelperService>(new HelperService());
        iocProvider.RegisterSingleton<ICryptoService>(new CryptoService());
        iocProvider.RegisterSingleton<IFirebaseService>(new FirebaseService());
    }
}
