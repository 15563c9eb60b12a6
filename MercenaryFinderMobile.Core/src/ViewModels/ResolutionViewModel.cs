/*
 * Screen for picking the screen resolution; it mirrors the frequency picker, marking the saved
 * value in the shared list and, on selection, saving it and signalling the main screen.
 */
using System.Linq;
using MercenaryFinderMobile.Core.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;

namespace MercenaryFinderMobile.Core.ViewModels
{
    public class ResolutionViewModel : BaseViewModel
    {
        MvxObservableCollection<RadioModel> _resolutionItems;

        public ResolutionViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {

        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            var list = Constants.ResolutionItems;
            // Sets the flag on the shared Constants.ResolutionItems instance, clearing the earlier
            // mark first; every ResolutionType member has a list entry.
            list.ForEach(x => x.IsSelected = false);
            list.FirstOrDefault(x => x.Value == (int)SettingsService.ResolutionType).IsSelected = true;
            ResolutionItems = new MvxObservableCollection<RadioModel>(list);
        }

        public RadioModel SelectedResolution
        {
            set
            {
                // The item's value is the enum as int, so the cast restores it.
                SettingsService.ResolutionType = (ResolutionType)value.Value;
                mesenger.Publish(new UpdateResolutionMessage(this));
            }
        }

        public MvxObservableCollection<RadioModel> ResolutionItems
        {
            get => _resolutionItems;
            set => SetProperty(ref _resolutionItems, value);
        }
    }
}
