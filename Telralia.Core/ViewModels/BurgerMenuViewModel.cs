/*
 * Backs the slide-out menu's web view and decides which link loads stay in it. Setting Url forces
 * https and marks the view as loading. HandleActionForUrlLoad reads the link_ parameters from each
 * loaded URL's query and clears the web cache when asked. For recognized link types it navigates
 * to a web wrapper view model and closes the menu instead of loading the link in place.
 */
using System;
using System.Threading.Tasks;
using Telralia.Core.Services;
using Telralia.Core.Settings;
using Telralia.Core.Utils;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Navigation;
using System.Linq;
using System.Drawing;
using Telralia.Core.WebClient;

namespace Telralia.Core.ViewModels
{
    public class BurgerMenuViewModel : MvxViewModel, IBurgerMenuViewModel, IHandleActionForUrlLoad
    {
        private readonly Services.IBurgerMenuService _burgerMenuService;
        private readonly Services.IWebviewService _webviewService;
        private readonly ISessionHandler _sessionHandler;
        private readonly MvvmCross.Core.Navigation.IMvxNavigationService _navigationService;

        private string _url;
        private bool _isRefreshing;
        private bool _isLoading;

        public BurgerMenuViewModel (Services.IBurgerMenuService burgerMenuService, Services.IWebviewService webviewService, ISessionHandler sessionHandler, MvvmCross.Core.Navigation.IMvxNavigationService navigationService)
        {
            _burgerMenuService = burgerMenuService;
            _webviewService = webviewService;
            _sessionHandler = sessionHandler;
            _navigationService = navigationService;
        }

        public void SetUrl (string url)
        {
            Url = url;
        }

        public string Url
        {
            get => _url;
            set
            {
                _url = value;

                if (!_url.Contains("https"))
                {
                    _url = _url.Replace("http", "https");
                }

                // Marking the view as loading lets the next HandleActionForUrlLoad call pass the
                // new page through rather than treat it as a menu link.
                IsLoading = true;
                RaisePropertyChanged(() => Url);
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public bool HandleActionForUrlLoad (Uri uri)
        {
            // GetValues returns an empty array for an absent key, so each FirstOrDefault yields
            // null instead of throwing.
            var queries = HttpUtility.ParseQueryString(uri.Query);
            var linkType = queries.GetValues("link_type").FirstOrDefault();
            var title = queries.GetValues("link_title").FirstOrDefault();
            var option = queries.GetValues("link_option").FirstOrDefault();
            var refresh = queries.GetValues("link_refresh").FirstOrDefault();
            var rightButton = queries.GetValues("link_right_button").FirstOrDefault();
            var rightButtonURL = queries.GetValues("link_right_button_url").FirstOrDefault();
            var rightButtonScript = queries.GetValues("link_right_button_script").FirstOrDefault();
            var backgroundColor = queries.GetValues("link_background_color").FirstOrDefault();
            var leftButtonMenuURL = queries.GetValues("link_left_button_menu_url").FirstOrDefault();
            var landscapeURL = queries.GetValues("link_landscape_url").FirstOrDefault();
            bool isLoggedIn = !string.IsNullOrEmpty(queries.GetValues("link_user_id").FirstOrDefault());

            int refreshTime = -1;
            int.TryParse(refresh, out refreshTime);

            // Options are matched as substrings, so link_option=no-bounce,clear-cache turns on
            // both flags.
            var refreshOnAppear = option?.Contains("refresh-on-appear") ?? false;
            var noBounce = option?.Contains("no-bounce") ?? false;
            var clearCache = option?.Contains("clear-cache") ?? false;
            var color = !string.IsNullOrEmpty(backgroundColor) ? ColorUtils.FromHex(backgroundColor) : Color.Transparent;

            var button = Utils.Utils.ButtonTypeFromString(rightButton);

            // The cache is cleared before the branch below, so it happens whether or not the link
            // navigates.
            if (clearCache)
            {
                _webviewService.ClearCache();
            }

			// A link is intercepted only when no load or refresh is pending and link_type is set
			// and is not in-view. The first load after Url is set, and any in-view link, fall
			// through to the end, which clears both flags and returns true.
			if (!IsLoading && !IsRefreshing && !string.IsNullOrEmpty(linkType) && !linkType.Equals("in-view"))
			{

				// A scanner link is intercepted, but nothing happens and the menu stays open.
				if (!linkType.Equals("scanner")){
                    var clearBundle = new MvxBundle();
                    // This is passed as the navigation's presentation bundle and asks for the
                    // stack to be cleared.
                    clearBundle.Data.Add(new System.Collections.Generic.KeyValuePair<string, string>("NavigationMode", "ClearStack"));

               		var bundle = ViewModels.WebWrapperViewModel.BuildBundle(url: uri.AbsoluteUri, title, refresh, refreshOnAppear, noBounce, button, rightButtonURL, rightButtonScript, backgroundColor);
                    bundle.Data.Add("navigationFromMenu",true.ToString());
                    
                    if (linkType.Equals("normal")){
                       // MvxNotifyTask starts the navigation without awaiting it, and no exception
                       // handler is given.
                       MvvmCross.Core.ViewModels.MvxNotifyTask.Create(_navigationService.Navigate<ViewModels.WebWrapperViewModel, IMvxBundle>(bundle, clearBundle), onException: null);

					} else if (linkType.Equals("flush") || linkType.Equals("left-button-menu"))
					{
                        // Flush and left-button-menu links drop the stored landscape URL before
                        // the stack is cleared.
                        _sessionHandler.LandscapeURL = null;                           
						if (!string.IsNullOrEmpty(leftButtonMenuURL))
						{
							bundle.Data.Add("leftButtonURL", leftButtonMenuURL);
						}

                        MvvmCross.Core.ViewModels.MvxNotifyTask.Create(_navigationService.Navigate<ViewModels.WebWrapperViewModel, IMvxBundle>(bundle, clearBundle), onException: null);
					} else if (linkType.Equals("modal")){

						bundle.Data.Add("modal", true.ToString());
                        // Modal links keep the stack, so no presentation bundle is passed.
                        MvvmCross.Core.ViewModels.MvxNotifyTask.Create(_navigationService.Navigate<ViewModels.WebWrapperViewModel, IMvxBundle>(bundle, null), onException: null);
					}

					// The menu closes for every intercepted type except scanner, including types
					// that matched no branch above and navigated nowhere.
					_burgerMenuService.Close();
				}

				return false;
			}
            IsLoading = false;
            IsRefreshing = false;
            return true;
        }
    }
}
