/*
 * Screen for picking the scan interval: it marks the saved value in the shared list and, on
 * selection, saves the new interval and tells the main screen to refresh its label.
 */
using System.Linq;
using MercenaryFinderMobile.Core.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;

namespace MercenaryFinderMobile.Core.ViewModels
{
    public class FrequencyViewModel : BaseViewModel
    {
        MvxObservableCollection<RadioModel> _frequencyItems;

        public FrequencyViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {

        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            var list = Constants.FrequencyItems;
            // Marks the item in Constants.FrequencyItems itself, not a copy, so the earlier mark on
            // that shared instance is cleared first; the stored value must be one of the list's values.
            list.ForEach(x => x.IsSelected = false);
            list.FirstOrDefault(x => x.Value == SettingsService.Frequency).IsSelected = true;
            FrequencyItems = new MvxObservableCollection<RadioModel>(list);
        }

        public RadioModel SelectedFrequency
        {           
            set
            {
                SettingsService.Frequency = value.Value;
                mesenger.Publish(new UpdateFrequencyMessage(this));
            }
        }

        public MvxObservableCollection<RadioModel> FrequencyItems
        {
            get => _frequencyItems;
            set => SetProperty(ref _frequencyItems, value);
        }
    }
}
