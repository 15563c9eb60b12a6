/*
 * Stand-in for MvvmCross's navigation service and presenter: Navigate builds the view model through
 * the container and puts it on a back stack (a bundle with "ClearBackStack" destroys the screens
 * below first), calls ViewCreated and then Initialize, and shows the view named like the view model
 * less "Model" when the app's assembly holds one; Close takes a screen off with ViewDestroy. Each
 * change of the screen on top is printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel;
        Task<bool> Close(IMvxViewModel viewModel);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        readonly List<IMvxViewModel> _backStack = new List<IMvxViewModel>();

        public IMvxViewModel Top
        {
            get { lock (_backStack) return _backStack.LastOrDefault(); }
        }

        public async Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel
        {
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
            if (presentationBundle != null && presentationBundle.Data.TryGetValue("ClearBackStack", out var clear) && bool.Parse(clear))
            {
                List<IMvxViewModel> below;
                lock (_backStack)
                {
                    below = Enumerable.Reverse(_backStack).ToList();
                    _backStack.Clear();
                }
                below.ForEach(screen => screen.ViewDestroy(true));
            }
            lock (_backStack)
                _backStack.Add(viewModel);
            Print(viewModel);
            viewModel.ViewCreated();
            await viewModel.Initialize();

            var viewType = Android.Device.AppAssembly?.GetTypes()
                .FirstOrDefault(t => t.Name + "Model" == typeof(TViewModel).Name && typeof(MvxActivity).IsAssignableFrom(t));
            if (viewType != null)
                ((MvxActivity)Activator.CreateInstance(viewType)).Show(viewModel);
            return true;
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            bool removed;
            lock (_backStack)
                removed = _backStack.Remove(viewModel);
            if (removed)
            {
                viewModel.ViewDestroy(true);
                Print(Top);
            }
            return Task.FromResult(removed);
        }

        /// <summary>"screen: Main" for MainViewModel, "screen: (none)" when no screen is left.</summary>
        public static string ScreenLine(IMvxViewModel screen) =>
            $"screen: {screen?.GetType().Name.Replace("ViewModel", "") ?? "(none)"}";

        static void Print(IMvxViewModel screen) => Android.Device.Print(ScreenLine(screen));
    }
}
