/*
 * Bindable option for radio lists, pairing a label with an int value; IsSelected raises change
 * notifications, and ToString returns the label so plain list controls can show it.
 */
using MvvmCross.ViewModels;

namespace MercenaryFinderMobile.Core.Model
{
    public class RadioModel : MvxViewModel
    {
        bool _isSelected;

        public string Name { get; set; }
        public int Value { get; set; }

        public RadioModel(string name, int value, bool isSelected=false)
        {
            Name = name;
            Value = value;
            IsSelected = isSelected;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public override string ToString() => Name;
    }
}
