using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Telrotec.MvvmCross.Plugins.Analytics.Models;
using Telrotec.MvvmCross.Plugins.Analytics.Enums;

namespace Telrotec.MvvmCross.Plugins.Analytics
{
	/// <summary>
	///     Defines the interface for the analytics component.
	/// </summary>
	public interface IAnalytics
	{
		#region "Configuration"

		/// <summary>
		/// Gets/Sets analytics client configurations.
		/// </summary>
		AnalyticsConfiguration Configuration { get; set; }

		/// <summary>
		/// Returns the build date of the assembly or null.
		/// </summary>
		/// <returns></returns>
		DateTime? GetBuildDate();

		/// <summary>
		/// Sets whether to use the Google live validation server for the analytics.
		/// The Google validation server will reponse but ignores the data recorded.
		/// </summary>
		/// <param name="useValidationServer"></param>
		void UseGoogleValidationServer(bool useValidationServer);

		/// <summary>
		/// Tells whether using the Google validation server.
		/// </summary>
		bool IsUsingGoogleValidationServer();

		#endregion

		#region "Analytics Registration"

		/// <summary>
		/// Informs the analytics that the app finished launched. This will start app using time registration.
		/// </summary>
		void RegisterAppFinishedLaunching();

		/// <summary>
		/// Registers all INotifyPropertyChanged and ICommand properties for tracking.
		/// </summary>
		/// <param name="viewModel"></param>
		void RegisterAllViewModelsForTracking(INotifyPropertyChanged viewModel);

		/// <summary>
		/// Registers the specified INotifyPropertyChanged and ICommand properties for tracking.
		/// </summary>
		/// <param name="viewModel"></param>
		/// <param name="propertyNames"></param>
		void RegisterViewModelPropertiesForTracking(INotifyPropertyChanged viewModel, List<string> propertyNames);

		/// <summary>
		/// Registers the commands for tracking.
		/// </summary>
		/// <param name="commands"></param>
		void RegisterCommandsForTracking(List<ICommand> commands);

		/// <summary>
		/// Registers the command for tracking.
		/// </summary>
		/// <param name="command"></param>
		void RegisterCommandForTracking(ICommand command);

		/// <summary>
		/// Records the analytics entry for the specified event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void AnalyticsPropertyEventHandler(object sender, PropertyChangedEventArgs e);

		/// <summary>
		/// Records the analytics entry for the specified command.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void AnalyticsCommandEventHandler(object sender, EventArgs e);

		#endregion

		#region  "App State Tracking"

		/// <summary>
		/// Tracks the app start.
		/// </summary>
		void AppStart();

		/// <summary>
		/// Tracks the app resume.
		/// </summary>
		void AppResume();

		/// <summary>
		/// Tracks the app suspend.
		/// </summary>
		void AppSuspend();

		/// <summary>
		/// Tracks the app exit.
		/// </summary>
		void AppExit();
		#endregion
		#region "Event Tracking"

		/// <summary>
		/// Records a click on a piece of ui.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="action">Describes the action the event represents</param>
		/// <param name="value">message that may contain further identifying detailes of the event</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackView(object sender, string action, string value, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks a command event. (User selection looking for response.)
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="command">command that was sent/triggered</param>
		/// <param name="action">Action response to command</param>
		/// <param name="label">Identifies the comand for which action was taken</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackCommand(object sender, string command, string action, string label, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks an event for a page-view in the app.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="document">document of the page</param>
		/// <param name="page">page that was viewed</param>
		/// <param name="title">title of document</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackPage(object sender, string document, string page, string title, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks an event.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="category">general category of event</param>
		/// <param name="action">action that occured on event</param>
		/// <param name="label">identifies value that originated message</param>
		/// <param name="value">explains/describes event</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackEvent(object sender, string category, string action, string label, int value, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks an Impression tracking hit. (User Selection as they drill in a tree)
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="document">document for impression event</param>
		/// <param name="page">page of document where impression event occured</param>
		/// <param name="title">title of document</param>
		/// <param name="list">List that defines the tree hierachy being traversed.</param>
		/// <param name="id">Id of the currency,promotion, product, help file, topic, etc. (SKU, UPC, ISBN)</param>
		/// <param name="name">Name of the word, phrase or string against which your key words are being matched.</param>
		/// <param name="category">Category in which word, product, concept, subject matter....appears</param>
		/// <param name="brand">Brand that identify the issuing entity</param>
		/// <param name="variant">Variant of the technology, product or service being applied.</param>
		/// <param name="position">Position indicates the position of an item. (first fact, second fact,...).</param>
		/// <param name="custom">custom value</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackImpression(
			object sender,
			string document,
			string page,
			string title,
			string list,
			string id,
			string name,
			string category,
			string brand,
			string variant,
			string position,
			string custom,
			[CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks an action
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="eventCategory">General Purpose Category</param>
		/// <param name="eventAction">General Purpose</param>
		/// <param name="eventLabel">General Purpose Label</param>
		/// <param name="action">Base Action of the call</param>
		/// <param name="actionId">Id of the currency,promotion, product, help file, product</param>
		/// <param name="actionName">Name of the word, phrase or string against which your key words are being matched.</param>
		/// <param name="actionCategory">action indicated</param>
		/// <param name="actionBrand">Brand extending new technology</param>
		/// <param name="actionVariant">Variant of the technology, product or service being applied</param>
		/// <param name="actionPosition">Nth occurance of action</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackAction(
			object sender,
			string eventCategory,
			string eventAction,
			string eventLabel,
			EventAction action,
			string actionId,
			string actionName,
			string actionCategory,
			string actionBrand,
			string actionVariant,
			int actionPosition,
			[CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks a non Interactive event. ( occurs from user behavior)
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="category">general category of event</param>
		/// <param name="action">Action that occured</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackNonInteractiveEvent(object sender, string category, string action, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks Promotion Impressions
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="document">document where the page resides</param>
		/// <param name="page">page which has the impression event</param>
		/// <param name="title">title of the document</param>
		/// <param name="promotionId">Id of the promotion/</param>
		/// <param name="promotionName">Promotion name that the impression occured</param>
		/// <param name="promotionCreative">Creative displayed for the promotion</param>
		/// <param name="promotionPosition">Position indicates the position of an item. (first fact, second fact,...).</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackPromotionImpressions(
			object sender,
			string document,
			string page,
			string title,
			string promotionId,
			string promotionName,
			string promotionCreative,
			string promotionPosition,
			[CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks Promotion Clicks
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="eventCategory">General Purpose Category</param>
		/// <param name="eventAction">General Purpose</param>
		/// <param name="eventLabel">General Purpose Label</param>
		/// <param name="promotionId">Id of the promotion/</param>
		/// <param name="promotionName">Promotion name that the impression occured</param>
		/// <param name="promotionCreative">Creative displayed for the promotion</param>
		/// <param name="promotionPosition">Position indicates the position of an item. (first fact, second fact,...).</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackPromotionClick(
			object sender,
			string eventCategory,
			string eventAction,
			string eventLabel,
			string promotionId,
			string promotionName,
			string promotionCreative,
			string promotionPosition,
			[CallerMemberName] string memberName = null);


		/// <summary>
		/// Tracks a Social Interaction
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="action">action on the network</param>
		/// <param name="network">network that action occured on</param>
		/// <param name="target">target of the social interaction</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackSocialInteraciton(object sender, string action, string network, string target, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks a Timing Event
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="category">general category of event</param>
		/// <param name="variable">timing variable</param>
		/// <param name="time">timing value</param>
		/// <param name="label">timing label</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackUserTiming(object sender, string category, string variable, int time, string label, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks a Screen view.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="screenName">name of the screen where the event took place.</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackScreenView(object sender, string screenName, [CallerMemberName] string memberName = null);

		#endregion

		#region "Exception Tracking"

		/// <summary>
		/// Tracks a Exception.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">the exception</param>
		/// <param name="fatal">indiciate whether this was a fatal exception</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackException(object sender, Exception e, bool fatal = false, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks a Exception.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="errorDescription">describes error</param>
		/// <param name="observation">explain observbation, if any</param>
		/// <param name="fatal">indiciate whether this was a fatal exception</param>
		/// <param name="guid">GUID associated with exception</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackException(object sender, string errorDescription, string observation, bool fatal, string guid, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks a unhandled exception.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="description">Describes the exception</param>
		/// <param name="observation">Observation of the described exception event</param>
		/// <param name="guid">Guid to identify the specific event</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackUnhandledException(object sender, string description, string observation, string guid, [CallerMemberName] string memberName = null);

		#endregion
		#region "Abstract Tracking"

		/// <summary>
		/// Tracks a button click on a form.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="label">Name of the button event</param>
		/// <param name="value">value that may give detail infromation about the button event</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackButtonClick(object sender, string label, int value, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks a menu selection.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="label">Name of the menu</param>
		/// <param name="value">value that may give detail infromation about the menu event</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackMenuSelection(object sender, string label, int value, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Track a Ad Click event.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="label">name of the Ad</param>
		/// <param name="value">value that may give detail infromation about the Ad event</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackAdClick(object sender, string label, int value, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Track a Media Click event.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="mediaType">Type of media that was clicked</param>
		/// <param name="label">name of the Ad</param>
		/// <param name="value">value that may give detail infromation about the Ad event</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackMediaClick(object sender, string mediaType, string label, int value, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Track a video playing event.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="label">value that identifies name of video that was played</param>
		/// <param name="length">value that shows how long the video was played for</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackVideoPlay(object sender, string label, Int32 length, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Track a video playing started event.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="label">value that identifies name of video that was played</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackVideoPlayStart(object sender, string label, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Track a video playing stopped event.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="label">value that identifies name of video that was played</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackVideoPlayStop(object sender, string label, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Track a swipe gesture on the UI.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="category">category of the swipe</param>
		/// <param name="label">value that identifies name of swipe that was played</param>
		/// <param name="value">value that indentifies the duration of the swipe</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackSwipe(object sender, string category, string label, int value, [CallerMemberName] string memberName = null);

		/// <summary>
		/// Tracks the time used for application launch.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="memberName">Source member fot he call (supplied automatically by compiler</param>
		void TrackAppLaunchTime(object sender, [CallerMemberName] string memberName = null);

		#endregion
	}
}
