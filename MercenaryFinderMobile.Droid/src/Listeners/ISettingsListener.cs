/*
 * Callback contract for reporting a changed setting value or a newly chosen resolution.
 */
using MercenaryFinderMobile.Core;

namespace MercenaryFinderMobile.Droid.Listeners;

public interface ISettingsListener
{
    void OnSettingsUpdated(int selectedValue);
    void OnResolutionUpdated(ResolutionType resolutionType);
}
