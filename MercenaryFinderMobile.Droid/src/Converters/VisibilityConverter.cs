/*
 * Maps a bool to visibility for bindings: with no parameter, true is Visible and false Collapsed.
 * The parameter "hidden" turns false into Hidden, which keeps the layout space, and any other
 * parameter always gives Collapsed.
 */
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;

namespace MercenaryFinderMobile.Droid.Converters;
public class VisibilityConverter : MvxBaseVisibilityValueConverter<bool>
{
    protected override MvxVisibility Convert(bool value, object parameter, System.Globalization.CultureInfo culture)
    {
        if (parameter == null)
        {
            return value ? MvxVisibility.Visible : MvxVisibility.Collapsed;
        }

        if (parameter.ToString() == "hidden")
        {
            return !value ? MvxVisibility.Hidden : MvxVisibility.Visible;
        }
        
        return MvxVisibility.Collapsed;
    }
}
