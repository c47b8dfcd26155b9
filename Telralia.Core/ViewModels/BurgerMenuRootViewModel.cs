/*
 * Gives the root screen two navigation requests, both built once in the constructor: the home web
 * wrapper at the shop URL with no right button, and the menu view model.
 */
using Telralia.Core.Settings;
using Telralia.Core.Utils;
using MvvmCross.Core.ViewModels;

namespace Telralia.Core.ViewModels
{
    public class BurgerMenuRootViewModel : MvxViewModel
    {
        public BurgerMenuRootViewModel(IAppSettings settings)
        {
            // For example, a BaseUrl of host/{0}/ with a ShopId of 7 gives host/7/.
            var bundle = WebWrapperViewModel.BuildBundle(string.Format(settings.BaseUrl, settings.ShopId), buttonType: ButtonType.None);

            HomeRequest = new MvxViewModelRequest(typeof(WebWrapperViewModel), bundle, null);
            MenuRequest = new MvxViewModelRequest(typeof(BurgerMenuViewModel), null, null);
        }

        private MvxViewModelRequest _homeRequest;
        public MvxViewModelRequest HomeRequest
        {
            get => _homeRequest;
            // Setting a new request raises a change notice so that bound views pick it up.
            set
            {
                _homeRequest = value;
                RaisePropertyChanged(() => HomeRequest);
            }
        }

        private MvxViewModelRequest _menuRequest;
        public MvxViewModelRequest MenuRequest
        {
            get => _menuRequest;
            set
            {
                _menuRequest = value;
                RaisePropertyChanged(() => MenuRequest);
            }
        }
    }
}
