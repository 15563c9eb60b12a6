/*
 * Bindable checkbox row; only IsChecked raises change notifications, so later changes to Id or
 * Name do not update a bound view.
 */
using MvvmCross.ViewModels;

namespace MercenaryFinderMobile.Core.Model
{
    public class CheckBoxModel : MvxViewModel
    {
        bool _isChecked;

        public int Id { get; set; }
        public string Name { get; set; }

        public CheckBoxModel(int id, string name, bool isChecked = false)
        {
            Id = id;
            Name = name;
            IsChecked = isChecked;
        }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }
}
