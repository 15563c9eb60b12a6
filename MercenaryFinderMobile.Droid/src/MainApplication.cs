/*
 * The application class that Android starts; it runs Setup and then the app start.
 */
using MercenaryFinderMobile.Core;
using MvvmCross.Platforms.Android.Views;

namespace MercenaryFinderMobile.Droid;

public class MainApplication : MvxAndroidApplication<Setup, App>
{
}
