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
		/// "ClearStack" clears the task; a request with any other presentation value, or none, is
		/// shown as below.
		/// </summary>
		public override void Show(MvxViewModelRequest request)
		{
			if (request != null && request.PresentationValues != null
				&& request.PresentationValues.ContainsKey("NavigationMode") && request.PresentationValues["NavigationMode"] == "ClearStack")
			{
				var intent = CreateIntentForRequest(request);
				// ClearTask with ClearTop empties the back stack so the requested screen
				// becomes the only activity in the task.
				intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask);
				this.Show(intent);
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
