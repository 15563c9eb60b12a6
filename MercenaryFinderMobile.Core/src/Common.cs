/*
 * Holds a shared navigation bundle that asks the presenter to clear the back stack, used after
 * sign-in and sign-out.
 */
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace MercenaryFinderMobile.Core
{
    public class Common
    {
        public static MvxBundle ClearBackStackBundle = new MvxBundle(new Dictionary<string, string> { { "ClearBackStack", bool.TrueString } });
    }
}
