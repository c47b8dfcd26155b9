using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;

namespace Telralia.Droid.Custom
{
	public class CustomViewPresenter : MvxAndroidViewPresenter
	{
		public CustomViewPresenter()
			: base()
		{
		}

		/// <summary>
		/// When presentation values are present, only "ClearStack" gets shown; any other value
		/// falls through and nothing is presented.
		/// </summary>
		public override void Show(MvxViewModelRequest request)
		{
			if (request != null && request.PresentationValues != null)
			{
				if (request.PresentationValues.ContainsKey("NavigationMode") && request.PresentationValues["NavigationMode"] == "ClearStack")
				{
					var intent = CreateIntentForRequest(request);
					// ClearTask with ClearTop empties the back stack so the requested screen
					// becomes the only activity in the task.
					intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
					this.Show(intent);
				}
			}
			else if ((int)Build.VERSION.SdkInt < 21)
			{
				Intent intent = CreateIntentForRequest(request);
				intent.AddFlags(ActivityFlags.MultipleTask);
				this.Show(intent);
			}
			else
			{
				// Fall back to default
				base.Show(request);
			}
		}

		protected override void Show(Intent intent)
		{
			base.Show(intent);
		}

		public override void Close(IMvxViewModel viewModel)
		{
			base.Close(viewModel);
		}
	}
}
