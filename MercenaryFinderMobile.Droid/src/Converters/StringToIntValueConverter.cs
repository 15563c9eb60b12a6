/*
 * Turns a drawable resource name into its resource id for binding image views. A null or empty
 * name gives 0, as does a name with no matching drawable, since GetIdentifier returns 0 in that
 * case.
 */
using System;
using MvvmCross.Converters;
using Microsoft.Maui.ApplicationModel;

namespace MercenaryFinderMobile.Droid.Converters;

public class StringToIntValueConverter : MvxValueConverter<string, int>


{
    protected override int Convert(string value, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
    {
        if (string.IsNullOrEmpty(value)) return 0;

        return Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.Resources.GetIdentifier(value, "drawable",
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.PackageName);
    }
}
