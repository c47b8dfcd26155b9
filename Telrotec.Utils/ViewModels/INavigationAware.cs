/*
 * Defines show and hide callbacks for view models that react to navigation.
 */
namespace Telrotec.Utils.ViewModels
{
	public interface INavigationAware
	{
		void OnShow();

		void OnHide();
	}
}
