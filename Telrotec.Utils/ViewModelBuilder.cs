/*
 * Builds view models through MvvmCross's default locator, passing no parameters and no saved
 * state.
 */
using MvvmCross.Core.ViewModels;


namespace Telrotec.Utils
{
	public static class ViewModelBuilder
	{
		public static TViewModel ConstructViewModel<TViewModel>() where TViewModel : class,
																IMvxViewModel
		{
			MvxDefaultViewModelLocator locator = new MvxDefaultViewModelLocator();

			return locator.Load(typeof(TViewModel), null, null) as TViewModel;
		}
	}
}
