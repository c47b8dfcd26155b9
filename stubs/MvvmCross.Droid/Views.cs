// Stand-in for MvvmCross's Android views (5.x layout): the presenter, the request-to-intent
// translator, the current top activity and the activity presentation attribute.
// Not the real library: plain code written from this project's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform.Droid.Platform
{
    public interface IMvxAndroidCurrentTopActivity
    {
        /// <summary>The activity on top, or null when none is shown.</summary>
        Activity Activity { get; }
    }
}

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidViewModelRequestTranslator
    {
        Intent GetIntentFor(MvxViewModelRequest request);
    }

    /// <summary>An activity that shows a view model.</summary>
    public interface IMvxAndroidView
    {
        IMvxViewModel ViewModel { get; }
    }

    /// <summary>
    /// Finds the view of a view model by name: "XxxViewModel" is shown by an Activity subclass
    /// named "XxxView" in any loaded assembly. The intent carries the request as JSON under
    /// ExtrasKey: {"ViewModelType": assembly-qualified name, "ParameterValues": {...},
    /// "PresentationValues": {...}}.
    /// </summary>
    public class MvxAndroidViewsContainer : IMvxAndroidViewModelRequestTranslator
    {
        public const string ExtrasKey = "MvxLaunchData";

        public Intent GetIntentFor(MvxViewModelRequest request)
        {
            var intent = new Intent(Application.Context, GetViewType(request.ViewModelType));
            intent.PutExtra(ExtrasKey, JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["ViewModelType"] = request.ViewModelType.AssemblyQualifiedName,
                ["ParameterValues"] = request.ParameterValues,
                ["PresentationValues"] = request.PresentationValues,
            }));
            return intent;
        }

        public static Type GetViewType(Type viewModelType)
        {
            var name = viewModelType.Name.EndsWith("Model", StringComparison.Ordinal)
                ? viewModelType.Name.Substring(0, viewModelType.Name.Length - "Model".Length)
                : viewModelType.Name + "View";
            var viewType = Android.StandIn.Device.LoadedTypes().FirstOrDefault(t => t.Name == name && typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract);
            return viewType ?? throw new KeyNotFoundException("No view " + name + " found for " + viewModelType.FullName);
        }
    }

    /// <summary>
    /// Shows a view model by starting the activity its request translates to: from the top
    /// activity, or, with none, from the application context as a new task.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxViewPresenter
    {
        public virtual void Show(MvxViewModelRequest request)
        {
            Show(CreateIntentForRequest(request));
        }

        protected virtual void Show(Intent intent)
        {
            var activity = TopActivity;
            if (activity != null)
            {
                activity.StartActivity(intent);
            }
            else
            {
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
        }

        protected virtual Intent CreateIntentForRequest(MvxViewModelRequest request)
            => Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>().GetIntentFor(request);

        /// <summary>Finishes the top activity if it shows that view model.</summary>
        public virtual void Close(IMvxViewModel viewModel)
        {
            var activity = TopActivity;
            if (activity is IMvxAndroidView view && view.ViewModel == viewModel)
                activity.Finish();
            else
                MvxTrace.Warning("Ignoring close for view model {0}: it is not the top activity's", viewModel?.GetType().Name);
        }

        private static Activity TopActivity
            => Mvx.CanResolve<IMvxAndroidCurrentTopActivity>() ? Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity : null;
    }
}

namespace MvvmCross.Droid.Views.Attributes
{
    /// <summary>Marks a view to be shown as an activity.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxActivityPresentationAttribute : Attribute
    {
    }
}

namespace MvvmCross.Plugins.Color.Droid
{
    public static class MvxColorExtensions
    {
        public static Android.Graphics.Color ToNativeColor(this System.Drawing.Color color) => new Android.Graphics.Color(color.ToArgb());
    }
}

namespace MvvmCross.Droid.Views
{
    /// <summary>
    /// An activity that shows a view model: on create it loads the view model its intent's request
    /// names through the IoC container, with the request's parameters.
    /// </summary>
    public class MvxActivity : Activity, IMvxAndroidView
    {
        public IMvxViewModel ViewModel { get; set; }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            var launchData = Intent?.GetStringExtra(MvxAndroidViewsContainer.ExtrasKey);
            if (ViewModel == null && launchData != null)
            {
                var request = JsonDocument.Parse(launchData).RootElement;
                var parameters = request.GetProperty("ParameterValues");
                ViewModel = new MvxDefaultViewModelLocator().Load(
                    Type.GetType(request.GetProperty("ViewModelType").GetString(), true),
                    parameters.ValueKind == JsonValueKind.Object
                        ? new MvxBundle(JsonSerializer.Deserialize<Dictionary<string, string>>(parameters.GetRawText()))
                        : null,
                    null);
            }
            base.OnCreate(savedInstanceState);
        }
    }

    /// <summary>The launcher's splash: on create it has the setup run, once resumed it starts the app start.</summary>
    public class MvxSplashScreenActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MvvmCross.Droid.Platform.MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).InitializeFromSplashScreen(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }
}
