/*
 * Base MvvmCross view model whose show and hide callbacks do nothing until a subclass overrides
 * them.
 */
using MvvmCross.Core.ViewModels;


namespace Telrotec.Utils.ViewModels
{
	public class MvxTelrotecViewModel : MvxViewModel, INavigationAware
	{
		public MvxTelrotecViewModel()
		{
		}

		public virtual void OnHide()
		{
		}

		public virtual void OnShow()
		{
		}
	}
}
