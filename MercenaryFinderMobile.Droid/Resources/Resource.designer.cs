/*
 * The ids of the resources in Resources/, as Android's resource compiler numbers them.
 */
namespace MercenaryFinderMobile.Droid
{
    public partial class Resource
    {
        public partial class Color
        {
            public const int dark_yellow = 0x7f020000;
            public const int red_danger = 0x7f020001;
        }

        public partial class Drawable
        {
            public const int icon = 0x7f030000;
        }

        public partial class Style
        {
            public const int ThemeOverlay_App_MaterialAlertDialog_NT = 0x7f040000;
        }
    }
}
