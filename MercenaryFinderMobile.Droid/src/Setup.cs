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
        base.InitializeFirstChance(iocProvider);
        iocProvider.RegisterSingleton<IPS>(new PS());
        iocProvider.RegisterSingleton<IHS>(new HS());
        iocProvider.RegisterSingleton<ICS>(new CS());
        iocProvider.RegisterSingleton<IFS>(new FS());
    }
}
