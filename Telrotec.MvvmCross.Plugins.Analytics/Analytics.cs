/*
 * Queues analytics hits and posts them in batches to a private logging server and to Google
 * Analytics. Each Track method checks Configuration.TrackingEnabled, builds a list of key/value
 * pairs starting with t, cd and linkid, and hands it to AddData. AddData either starts an
 * immediate background SendAll or arms a timer that runs SendAll after
 * Configuration.DispatchInterval seconds and re-arms while records remain. SendAll empties the
 * shared DataProperty queue under its lock and posts each record through IRestService. AppStart,
 * AppResume, AppSuspend and AppExit record launch time, first install and session start and end,
 * and replay an exception stored by SaveException until a successful private send calls
 * ClearException.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Platform;
using Telrotec.MvvmCross.Plugins.Analytics.Models;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using System.ComponentModel;
using Telrotec.MvvmCross.Plugins.Analytics.Services;
using Telrotec.MvvmCross.Plugins.Analytics.Settings;
using System.Globalization;
using System.Runtime.CompilerServices;
using Telrotec.MvvmCross.Plugins.Analytics.Enums;

namespace Telrotec.MvvmCross.Plugins.Analytics
{
    /// <summary>
    /// Queue, timer flag, launch ticks and session fields are instance fields, so two instances
    /// batch, time and report their hits apart.
    /// </summary>
    public class Analytics : IAnalytics
    {
        public bool VerboseDebug;
        /// <summary>
        /// The one channel every post goes through, for both servers.
        /// </summary>
        private readonly IRestService _restService;
        /// <summary>
        /// Persistent store holding the FirstInstall marker and the saved exception under
        /// EXCEPTION_KEY, so both outlive the process.
        /// </summary>
        private readonly IAnalyticsSettings _settings;

        // Only send on first update event send process
        private bool _timerStarted;

        /// <summary>
        /// Nothing in this class assigns it, so it stays null unless a derived class sets it; the
        /// custom form block then sends the literal NULL.
        /// </summary>
        protected DateTime?  BuildDate;

        /// <summary>
        /// DateTime ticks (100 ns units) taken in AppStart; subtracted from the finish ticks to
        /// give the launch time.
        /// </summary>
        private long _appIsLaunchingTime;
        private long _appFinishedLaunchingTime;
        /// <summary>
        /// Makes RegisterAppFinishedLaunching report once per instance; a second call returns
        /// before touching the ticks.
        /// </summary>
        private bool _appHasLaunched;

        /// <summary>
        /// Configuration is not set here and nearly every member reads it without a null check, so
        /// it must be assigned before AppStart or any Track call.
        /// </summary>
        public Analytics()
        {
            // Both services come from the MvvmCross container, so they must be registered before
            // the first instance is created or Resolve throws.
            _restService = Mvx.Resolve<IRestService>();
            _settings = Mvx.Resolve<IAnalyticsSettings>();
        }

        /// <summary>
        /// Every Track method ends here after its own TrackingEnabled check; forceSendNow is passed
        /// as true only by the two exception trackers and TrackSession.
        /// </summary>
        protected void AddData(DataObject data, bool forceSendNow = false)
        {
            // Filled here and copied and cleared on pool threads, so every change takes its lock.
            lock (DataProperty)
                DataProperty.Add(data);

            if (VerboseDebug)
            {
            }

            if (forceSendNow)
            {
                // Not awaited: AddData returns at once and this send runs alongside any timer
                // round, each taking its own snapshot of the queue.
                Task.Run(SendAll);
            }
            else
            {
                // Ordinary hits wait for the timer, so they reach the servers in batches, at most
                // one round per DispatchInterval.
                CheckTimerStarted();
            }
        }

        /// <summary>
        /// Arms at most one send timer; called from AddData and again at the end of each timer
        /// round, so the timer keeps cycling while records arrive and stops after a round that
        /// finds the queue empty.
        /// </summary>
        private void CheckTimerStarted()
        {
            // With tracking off nothing is armed, and records already queued stay until a later
            // call finds tracking on again.
            if (!Configuration.TrackingEnabled)
            {
                if (VerboseDebug)
                {
                }
                return;
            }

            // An empty queue leaves the timer off; the next AddData arms it.
            if (DataProperty.Count == 0)
            {
                if (VerboseDebug)
                {
                }
                return;
            }


            if (!_timerStarted)
            {
                // Set before the task is started so AddData calls made during the wait see a
                // running timer and only queue their records.
                _timerStarted = true;

                if (VerboseDebug)
                {
                }

                Task.Run(async () =>
                {
                    try
                    {
                        // The whole round, wait and send, runs on a pool thread, so callers of
                        // AddData never block on network work.
                        await StartSendTimer(Configuration.DispatchInterval).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        if (VerboseDebug)
                        {
                        }

                        // Lets the next AddData arm a fresh timer after a failed round, for
                        // example after the missing tracking id throw in SendAll.
                        _timerStarted = false;
                    }
                }).ConfigureAwait(false);
            }
        }

        // Starts the timer that sends the statistics
        private async Task StartSendTimer(int delay)
        {
            // delay is in seconds: with DispatchInterval 30 the send starts about 30 to 31 seconds
            // later, since the loop polls once a second; zero or a negative value skips the wait.
            var finishTime = DateTime.UtcNow.AddSeconds(delay);
            if (VerboseDebug)
            {
            }

            // Polling the clock against a fixed finish time ends the wait by wall time rather than
            // by a count of one-second delays.
            while (DateTime.UtcNow < finishTime)
            {
                await Task.Delay(1000).ConfigureAwait(false);
            }

            // Records queued during the wait are in this round; records queued while sending wait
            // for the next.
            await SendAll().ConfigureAwait(false);

            // The flag is cleared before CheckTimerStarted runs; in the other order the check
            // would see a running timer and never re-arm, stranding later records.
            _timerStarted = false;
            CheckTimerStarted();
        }

        /// <summary>
        /// Posts every queued record to the private server first and then, less the records kept
        /// for the private server, to the analytics service, each as enabled in Configuration.
        /// </summary>
        private async Task SendAll()
        {
            // Holds the private send's result, which decides whether the saved exception is
            // cleared.
            var success = false;
            // The queue is copied and then cleared, under its lock, before any post, so records added
            // while sending wait for the next round, and records in this copy are not put back if a
            // post throws.
            List<DataObject> list;
            lock (DataProperty)
            {
                list = new List<DataObject>(DataProperty);
                DataProperty.Clear();
            }

            if (VerboseDebug)
            {
            }

            // 1) Send to private
            if (Configuration.LogToPrivate)
            {
                if (VerboseDebug)
                {
                }

                var privateUrl = Configuration.PrivateLoggingServer;
                // The whole snapshot goes to the private URL; Send picks the body form per record
                // from its flags.
                success = await Send(list, privateUrl).ConfigureAwait(false);

                if (VerboseDebug)
                {
                }

                // true when no post threw and every private-only record got Status "ok", including
                // when the snapshot held no private-only records; the stored exception is then
                // removed so AppStart stops replaying it.
                if (success)
                {
                    ClearException();
                }
            }

            // 2) Send to google
            #region send to google

            if (Configuration.LogToGoogle)
            {
                // Checked only when LogToGoogle is set and after the private send has run; on the
                // timer path the catch in CheckTimerStarted takes the exception and clears the
                // flag.
                if (Configuration.GoogleTrackingId == null)
                    throw new Exception("Error: Google Analytics TrackingID has not been set in Configuration. Please fix.");

                // UseGoogleValidationServer switches every later round between the two configured
                // URLs.
                string googleUrl = (IsUsingGoogleValidationServer()) ? Configuration.GoogleValidationServer : Configuration.GoogleLoggingServer;
                if (VerboseDebug)
                {
                }

                // Only records flagged PublicServerOnly are posted here, so private-only exception
                // records never reach the analytics service.
                success = await Send(list.Where(x => x.PublicServerOnly).ToList(), googleUrl).ConfigureAwait(false);

                if (VerboseDebug)
                {
                }

            }

            #endregion

            // 3) Clean up, web requests are sent out, forget them
            list.Clear();
        }

        /// <summary>
        /// Posts the records to GoogleValidationServer whatever UsingGoogleValidationServer says,
        /// and returns Send's combined result.
        /// </summary>
        private async Task<bool> ValidateRequest(List<DataObject> item)
        {
            var googleUrl = Configuration.GoogleValidationServer;

            return await Send(item, googleUrl).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts each record to url one by one: public records as form fields, records kept for the
        /// private server as the object itself.
        /// </summary>
        private async Task<bool> Send(List<DataObject> data, string url)
        {
            // Starts true, so an empty list, or one with no private-only records, reports success;
            // public replies never lower it.
            var sent = true;
            if (VerboseDebug)
            {
            }
            
            // Each post is awaited before the next, so records go out one at a time in queue order
            // and a throwing post stops the rest of the list.
            foreach (var item in data)
            {
                // Encoded before the branch with the custom device fields turned off; only the
                // public branch posts this content.
                var content = CreateContentPackage(item, false);

                var responseString = string.Empty;

                #region Google

                if (item.PublicServerOnly)
                {
                    // The reply text is read but never changes the result; only an exception from
                    // the post affects the caller.
                    var response = await _restService.MakePostRequestForObject<string>(url, content).ConfigureAwait(false);
                    responseString = response;
                }


                #endregion Google

                #region Private

                else if (item.PrivateServerOnly)
                {
                    var result = await _restService.MakePostRequestForObject<PrivateResponseObject>(url, item).ConfigureAwait(false);
                    responseString = result?.ToString(); // success=False, message=, exceptionMessage=
                    // Any reply but Status "ok" is a failed send.
                    sent &= result?.Status == "ok";
                }

                #endregion

                if (VerboseDebug)
                {
                }

                if (VerboseDebug)
                {
                }
            }

            // True when no post threw and the private server took every record kept for it.
            return sent;
        }

        /// <summary>
        /// Builds the form body in a fixed order: protocol version, tracking id and client id,
        /// optional user id, optional device block, application fields, the record's own pairs,
        /// then qt for the record's age.
        /// </summary>
        private FormUrlEncodedContent CreateContentPackage(DataObject item, bool allowCustomLogging)
        {
            var formVariables = new List<KeyValuePair<string, string>>();

            // Required params:
            formVariables.Add(new KeyValuePair<string, string>("v", Configuration.GoogleProtocolVersion.ToString()));
            formVariables.Add(new KeyValuePair<string, string>("tid", Configuration.GoogleTrackingId));
            formVariables.Add(new KeyValuePair<string, string>("cid", Configuration.ClientId));

            // uid is left out entirely when UserId is null or empty, rather than sent blank.
            if (!String.IsNullOrEmpty(Configuration.UserId))
                formVariables.Add(new KeyValuePair<string, string>("uid", Configuration.UserId));

            // Adds device, OS, model, build type and build date fields; Send passes false, so this
            // block is skipped there.
            if (allowCustomLogging)
            {
                formVariables.Add(new KeyValuePair<string, string>("pv", "1"));
                formVariables.Add(new KeyValuePair<string, string>("do", Configuration.DeviceOS));
                formVariables.Add(new KeyValuePair<string, string>("dv", Configuration.DeviceOSVersion));
                formVariables.Add(new KeyValuePair<string, string>("dm", Configuration.DeviceModel));
                var releaseStatus = "release"; 
                formVariables.Add(new KeyValuePair<string, string>("bt", releaseStatus));
                formVariables.Add(new KeyValuePair<string, string>("btd", BuildDate.HasValue ? BuildDate.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : "NULL"));
            }

            //Application params
            formVariables.Add(new KeyValuePair<string, string>("ds", "app"));
            formVariables.Add(new KeyValuePair<string, string>("an", Configuration.AppName));
            formVariables.Add(new KeyValuePair<string, string>("av", Configuration.AppVersion));
            formVariables.Add(new KeyValuePair<string, string>("aid", Configuration.AppIdentifier));


            // The record's pairs follow the shared fields, so their t, cd, ec and other keys come
            // after v, tid and cid.
            formVariables.AddRange(item.Data);
            // DateTime.Parse keeps no UTC marker from plain text and DateTime subtraction ignores
            // Kind, so qt is right only if TimeStamp holds UTC time.
            var recordCreated = DateTime.Parse(item.TimeStamp.Value);
            var now = DateTime.UtcNow;
            var diff = now - recordCreated;
            // Queue time in whole milliseconds, truncated: a record made 2.5004 s before this line
            // gives 2500.4 ms, sent as "2500".
            formVariables.Add(new KeyValuePair<string, string>("qt", ((int)diff.TotalMilliseconds).ToString()));
            var formEncodedContent = new FormUrlEncodedContent(formVariables);
            var dataString = formEncodedContent.ReadAsStringAsync().Result;

            if (VerboseDebug)
            {
            }

            return formEncodedContent;
        }

        public DateTime? GetBuildDate()
        {
            return BuildDate;
        }

        #region Interface Implementation

        /// <summary>
        /// Runs once per settings store: a missing or empty FirstInstall value means first launch,
        /// so the marker is written and an install event is queued.
        /// </summary>
        protected void CheckFirstInstall()
        {
            if (VerboseDebug)
            {
            }

            var firstInstall = _settings.Get<string>("FirstInstall", null);
            if (String.IsNullOrEmpty(firstInstall))
            {
                // The marker is written even when tracking is off, and TrackFirstInstall then
                // returns early, so that install is never reported later.
                _settings.Set("FirstInstall", "False");
                firstInstall = _settings.Get<string>("FirstInstall", null);
                TrackFirstInstall(this);

                if (VerboseDebug)
                {
                }
            }
        }

        /// <summary>
        /// Called first in AppStart, so the launch interval starts before first install and session
        /// work.
        /// </summary>
        protected void RegisterAppIsLoading()
        {
            _appIsLaunchingTime = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Called by the host once the app is up; it sends the time since AppStart's
        /// RegisterAppIsLoading as a launch time event.
        /// </summary>
        public void RegisterAppFinishedLaunching()
        {
            if (_appHasLaunched)
                return;

            _appHasLaunched = true;
            _appFinishedLaunchingTime = DateTime.UtcNow.Ticks;

            // Send Start-up Time
            TrackAppLaunchTime(this);
        }

        /// <summary>
        /// Supplies the tracking switch, server URLs, ids and device fields read throughout;
        /// swapping it takes effect at the next read.
        /// </summary>
        public AnalyticsConfiguration Configuration {get;set;}

        public virtual void UseGoogleValidationServer(bool useValidationServer)
        {
            Configuration.UsingGoogleValidationServer = useValidationServer;
        }

        public virtual bool IsUsingGoogleValidationServer()
        {
            return Configuration.UsingGoogleValidationServer;
        }

        /// <summary>
        /// Every property change on the view model becomes a property/changed event labelled with
        /// the property name; the handler is never detached, so the view model keeps a reference to
        /// this instance.
        /// </summary>
        public virtual void RegisterAllViewModelsForTracking(INotifyPropertyChanged viewModel)
        {
            viewModel.PropertyChanged += AnalyticsPropertyEventHandler;
        }

        public virtual void RegisterViewModelPropertiesForTracking(INotifyPropertyChanged viewModel, List<string> propertyNames)
        {
            // The lambda captures the caller's list itself, so later edits to propertyNames change
            // the filter; the lambda is not stored, so it cannot be removed.
            viewModel.PropertyChanged += (sender, e) => { if (propertyNames.Contains(e.PropertyName)) AnalyticsPropertyEventHandler(sender, e); };
        }

        public virtual void RegisterCommandsForTracking(List<ICommand> commands)
        {
            // A null entry in the list throws inside RegisterCommandForTracking and stops the
            // remaining registrations.
            commands.ForEach(RegisterCommandForTracking);
        }

        /// <summary>
        /// ICommand's only event is CanExecuteChanged, so each time it is raised one hit is
        /// recorded.
        /// </summary>
        public virtual void RegisterCommandForTracking(ICommand command)
        {
            command.CanExecuteChanged += AnalyticsCommandEventHandler;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// TrackEvent is called from here, so linkid carries this handler's name, not the view
        /// model's member; the value is always 0.
        /// </summary>
        public virtual void AnalyticsPropertyEventHandler(object sender, PropertyChangedEventArgs e)
        {
            if(!Configuration.TrackingEnabled)
                return;

            TrackEvent(sender, "property", "changed", e.PropertyName, 0);
        }

        public virtual void AnalyticsCommandEventHandler(object sender, EventArgs e)
        {
            if (!Configuration.TrackingEnabled)
                return;

            // The label is the sender's runtime type name without namespace, or the text null when
            // there is no sender.
            TrackCommand(sender, "command", "canexecutechanged", sender == null ? "null" : sender.GetType().Name);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Queues one install event whose label carries device model, OS, OS version and both
        /// language settings.
        /// </summary>
        private void TrackFirstInstall(object sender, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var metaData = string.Format("{0}, {1}, {2}, {3}, {4}", Configuration.DeviceModel, Configuration.DeviceOS, Configuration.DeviceOSVersion, Configuration.Langauge, Configuration.SimLangauge);
            // All spaces are stripped, including those after the commas: "Phone A, OS, 1.2, en,
            // en" becomes "PhoneA,OS,1.2,en,en".
            metaData = metaData.Replace(" ", string.Empty);

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            // cd is the last dot-separated part of sender.ToString():
            // "App.Core.ViewModels.HomeViewModel" gives "HomeViewModel", text without dots is kept
            // whole, and a null sender gives "null". linkid is the calling member's name unless
            // passed in.
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", "install"));
            targetArray.Add(new KeyValuePair<string, string>("ea", "install"));
            targetArray.Add(new KeyValuePair<string, string>("el", metaData));

            AddData(new DataObject(targetArray));
        }

        #endregion

        #region Events

        /// <summary>
        /// A pageview whose host is the configured app name, whose path is the short sender name
        /// and whose title is the caller's member name; action and value go into el and ev.
        /// </summary>
        public virtual void TrackView(object sender, string action, string value, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "pageview"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("dh", Configuration.AppName));
            targetArray.Add(new KeyValuePair<string, string>("dp", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("dt", memberName));
            targetArray.Add(new KeyValuePair<string, string>("el", action));
            targetArray.Add(new KeyValuePair<string, string>("ev", value));

            AddData(new DataObject(targetArray));
        }

        public virtual void TrackCommand(object sender, string command, string action, string label, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", command));
            targetArray.Add(new KeyValuePair<string, string>("ea", action));
            targetArray.Add(new KeyValuePair<string, string>("el", label));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// Unlike TrackView, host, path and title come straight from the arguments.
        /// </summary>
        public virtual void TrackPage(object sender, string document, string page, string title, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "pageview"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("dh", document));
            targetArray.Add(new KeyValuePair<string, string>("dp", page));
            targetArray.Add(new KeyValuePair<string, string>("dt", title));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// value is sent as its decimal text; the other arguments go in unchanged, nulls included.
        /// </summary>
        public virtual void TrackEvent(object sender, string category, string action, string label, int value, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", category));
            targetArray.Add(new KeyValuePair<string, string>("ea", action));
            targetArray.Add(new KeyValuePair<string, string>("el", label));
            targetArray.Add(new KeyValuePair<string, string>("ev", value.ToString()));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// Describes one product in one impression list; the list and product slots are both fixed
        /// at 1.
        /// </summary>
        public virtual void TrackImpression(object sender, string document, string page, string title, string list, string id, string name, string category, string brand, string variant, string position, string custom, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "pageview"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("dh", document));
            targetArray.Add(new KeyValuePair<string, string>("dp", page));
            targetArray.Add(new KeyValuePair<string, string>("dt", title));
            targetArray.Add(new KeyValuePair<string, string>("il1nm", list));
            targetArray.Add(new KeyValuePair<string, string>("il1pi1id", id));
            targetArray.Add(new KeyValuePair<string, string>("il1pi1nm", name));
            targetArray.Add(new KeyValuePair<string, string>("il1pi1ca", category));
            targetArray.Add(new KeyValuePair<string, string>("il1pi1br", brand));
            targetArray.Add(new KeyValuePair<string, string>("il1pi1va", variant));
            targetArray.Add(new KeyValuePair<string, string>("il1pi1ps", position));
            targetArray.Add(new KeyValuePair<string, string>("il1pi1cd1", custom));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// pa carries the EventAction member's name in lower case; the product fields fill product
        /// slot 1 and the position is sent as decimal text.
        /// </summary>
        public virtual void TrackAction(object sender, string eventCategory, string eventAction, string eventLabel, EventAction action, string actionId, string actionName, string actionCategory, string actionBrand, string actionVariant, int actionPosition, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", eventCategory));
            targetArray.Add(new KeyValuePair<string, string>("ea", eventAction));
            targetArray.Add(new KeyValuePair<string, string>("el", eventLabel));
            targetArray.Add(new KeyValuePair<string, string>("pa", action.ToString().ToLower()));
            targetArray.Add(new KeyValuePair<string, string>("pal", actionId));
            targetArray.Add(new KeyValuePair<string, string>("pr1id", actionName));
            targetArray.Add(new KeyValuePair<string, string>("pr1ca", actionCategory));
            targetArray.Add(new KeyValuePair<string, string>("pr1br", actionBrand));
            targetArray.Add(new KeyValuePair<string, string>("pr1va", actionVariant));
            targetArray.Add(new KeyValuePair<string, string>("pr1ps", actionPosition.ToString()));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// ni=1 marks the event as non-interactive; it has no label or value.
        /// </summary>
        public virtual void TrackNonInteractiveEvent(object sender, string category, string action, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", category));
            targetArray.Add(new KeyValuePair<string, string>("ea", action));
            targetArray.Add(new KeyValuePair<string, string>("ni", "1"));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// A pageview carrying one promotion in slot 1 with action view.
        /// </summary>
        public virtual void TrackPromotionImpressions(object sender, string document, string page, string title, string promotionId, string promotionName, string promotionCreative, string promotionPosition, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "pageview"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("dh", document));
            targetArray.Add(new KeyValuePair<string, string>("dp", page));
            targetArray.Add(new KeyValuePair<string, string>("dt", title));
            targetArray.Add(new KeyValuePair<string, string>("promoa", "view"));
            targetArray.Add(new KeyValuePair<string, string>("promo1id", promotionId));
            targetArray.Add(new KeyValuePair<string, string>("promo1nm", promotionName));
            targetArray.Add(new KeyValuePair<string, string>("promo1cr", promotionCreative));
            targetArray.Add(new KeyValuePair<string, string>("promo1ps", promotionPosition));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// An event carrying one promotion in slot 1 with action promo_click.
        /// </summary>
        public virtual void TrackPromotionClick(object sender, string eventCategory, string eventAction, string eventLabel, string promotionId, string promotionName, string promotionCreative, string promotionPosition, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", eventCategory));
            targetArray.Add(new KeyValuePair<string, string>("ea", eventAction));
            targetArray.Add(new KeyValuePair<string, string>("el", eventLabel));
            targetArray.Add(new KeyValuePair<string, string>("promoa", "promo_click"));
            targetArray.Add(new KeyValuePair<string, string>("promo1id", promotionId));
            targetArray.Add(new KeyValuePair<string, string>("promo1nm", promotionName));
            targetArray.Add(new KeyValuePair<string, string>("promo1cr", promotionCreative));
            targetArray.Add(new KeyValuePair<string, string>("promo1ps", promotionPosition));

            AddData(new DataObject(targetArray));
        }

        public virtual void TrackSocialInteraciton(object sender, string action, string network, string target, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "social"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("sa", action));
            targetArray.Add(new KeyValuePair<string, string>("sn", network));
            targetArray.Add(new KeyValuePair<string, string>("st", target));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// time is sent as given, with no unit conversion.
        /// </summary>
        public virtual void TrackUserTiming(object sender, string category, string variable, int time, string label, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "timing"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("utc", category));
            targetArray.Add(new KeyValuePair<string, string>("utv", variable));
            targetArray.Add(new KeyValuePair<string, string>("utt", time.ToString()));
            targetArray.Add(new KeyValuePair<string, string>("utl", label));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// cd prefers a non-empty screenName and falls back to the short sender name.
        /// </summary>
        public virtual void TrackScreenView(object sender, string screenName, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "screenview"));
            targetArray.Add(new KeyValuePair<string, string>("cd", !string.IsNullOrEmpty(screenName) ? screenName : sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// Null-safe on e: each missing part formats as empty text. A fresh GUID is made per call,
        /// and the observation reads "Fatal: True" or "Fatal: False".
        /// </summary>
        public void TrackException(object sender, Exception e, bool fatal = false, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            string description = String.Format("User-defined TrackException. Exception message: {0}. " +
                "Inner exception message {1}. Source: {2}. StackTrace: {3}",
                e == null ? null : e.Message, e == null ? null : e.InnerException?.Message, e == null ? null : e.Source, e == null ? null : e.StackTrace);

            string guid = Guid.NewGuid().ToString();

            // memberName is not forwarded, so the inner call fills its own and linkid becomes
            // TrackException.
            TrackException(sender, description, String.Format("Fatal: {0}", fatal), fatal, guid);
        }

        /// <summary>
        /// Marked private-only and sent at once; obs is 1 and uh is 1 only when fatal is true.
        /// </summary>
        public virtual void TrackException(object sender, string errorDescription, string observation, bool fatal, string guid, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "exception"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("exd", errorDescription));
            targetArray.Add(new KeyValuePair<string, string>("exf", observation));
            targetArray.Add(new KeyValuePair<string, string>("obs", "1"));
            targetArray.Add(new KeyValuePair<string, string>("guid", guid));
            targetArray.Add(new KeyValuePair<string, string>("uh", (fatal ? "1" : "0")));

            AddData(new DataObject(targetArray) { PrivateServerOnly = true }, true);
        }

        /// <summary>
        /// Same record shape as TrackException but with obs 0 and uh always 1; AppStart uses it to
        /// replay the saved exception with linkid AppStart.
        /// </summary>
        public virtual void TrackUnhandledException(object sender, string description, string observation, string guid, [CallerMemberName]string memberName = null)
        {
            if (!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "exception"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("exd", description));
            targetArray.Add(new KeyValuePair<string, string>("exf", observation));
            targetArray.Add(new KeyValuePair<string, string>("obs", "0"));
            targetArray.Add(new KeyValuePair<string, string>("guid", guid));
            targetArray.Add(new KeyValuePair<string, string>("uh", "1"));

            AddData(new DataObject(targetArray) { PrivateServerOnly = true }, true);
        }


        /// <summary>
        /// Fixed category button and action click; label and value come from the caller.
        /// </summary>
        public void TrackButtonClick(object sender, string label, int value, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", "button"));
            targetArray.Add(new KeyValuePair<string, string>("ea", "click"));
            targetArray.Add(new KeyValuePair<string, string>("el", label));
            targetArray.Add(new KeyValuePair<string, string>("ev", value.ToString()));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// Fixed category menu and action selection.
        /// </summary>
        public void TrackMenuSelection(object sender, string label, int value, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", "menu"));
            targetArray.Add(new KeyValuePair<string, string>("ea", "selection"));
            targetArray.Add(new KeyValuePair<string, string>("el", label));
            targetArray.Add(new KeyValuePair<string, string>("ev", value.ToString()));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// Fixed category ad and action click.
        /// </summary>
        public void TrackAdClick(object sender, string label, int value, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", "ad"));
            targetArray.Add(new KeyValuePair<string, string>("ea", "click"));
            targetArray.Add(new KeyValuePair<string, string>("el", label));
            targetArray.Add(new KeyValuePair<string, string>("ev", value.ToString()));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// The caller's mediaType becomes the category; the action is fixed to click.
        /// </summary>
        public void TrackMediaClick(object sender, string mediaType, string label, int value, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", mediaType));
            targetArray.Add(new KeyValuePair<string, string>("ea", "click"));
            targetArray.Add(new KeyValuePair<string, string>("el", label));
            targetArray.Add(new KeyValuePair<string, string>("ev", value.ToString()));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// length is sent as the event value, in whatever unit the caller uses.
        /// </summary>
        public void TrackVideoPlay(object sender, string label, int length, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", "video"));
            targetArray.Add(new KeyValuePair<string, string>("ea", "play"));
            targetArray.Add(new KeyValuePair<string, string>("el", label));
            targetArray.Add(new KeyValuePair<string, string>("ev", length.ToString()));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// Start and stop of a video are separate events with no value; TrackVideoPlayStop sends
        /// the matching stop.
        /// </summary>
        public void TrackVideoPlayStart(object sender, string label, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", "video"));
            targetArray.Add(new KeyValuePair<string, string>("ea", "start"));
            targetArray.Add(new KeyValuePair<string, string>("el", label));

            AddData(new DataObject(targetArray));
        }

        public void TrackVideoPlayStop(object sender, string label, [CallerMemberName]string memberName = null)
        {
            if(!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", "video"));
            targetArray.Add(new KeyValuePair<string, string>("ea", "stop"));
            targetArray.Add(new KeyValuePair<string, string>("el", label));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// The caller's category is kept; the action is fixed to swipe.
        /// </summary>
        public void TrackSwipe(object sender, string category, string label, int value, [CallerMemberName]string memberName = null)
        {
            if (!Configuration.TrackingEnabled)
                return;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ec", category));
            targetArray.Add(new KeyValuePair<string, string>("ea", "swipe"));
            targetArray.Add(new KeyValuePair<string, string>("el", label));
            targetArray.Add(new KeyValuePair<string, string>("ev", value.ToString()));

            AddData(new DataObject(targetArray));
        }

        /// <summary>
        /// If called before RegisterAppIsLoading has run, _appIsLaunchingTime is 0 and the value is
        /// the raw finish tick count.
        /// </summary>
        public virtual void TrackAppLaunchTime(object sender, [CallerMemberName]string memberName = null)
        {
            if (!Configuration.TrackingEnabled)
                return;

            // Difference in ticks: a launch finishing 1.5 s after AppStart gives 15,000,000.
            var upTime = _appFinishedLaunchingTime - _appIsLaunchingTime;

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "event"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("el", "StartupTime"));
            targetArray.Add(new KeyValuePair<string, string>("ev", upTime.ToString()));
            targetArray.Add(new KeyValuePair<string, string>("ni", "1"));

            AddData(new DataObject(targetArray));
        }


        #endregion

        #region Session Control

        /// <summary>
        /// Null is the default, so a new instance can run both StartSessionLogging and
        /// StopSessionLogging the first time.
        /// </summary>
        public enum SessionStatus
        {
            Null = 0,
            Start = 1,
            End = 2
        }

        /// <summary>
        /// The pending queue; the list itself is the lock object for every change and copy.
        /// </summary>
        protected List<DataObject> DataProperty = new List<DataObject>();
        /// <summary>
        /// Settings key under which SaveException stores the exception and which AppStart checks.
        /// </summary>
        private const string EXCEPTION_KEY = "TelrotecException";
        

        /// <summary>
        /// Local wall-clock times; only their difference is sent, in whole seconds.
        /// </summary>
        private DateTime _startTime, _stopTime;
        private SessionStatus _sessionLoggingStatus;

        /// <summary>
        /// Session records are sent at once rather than on the timer; sc is the status name in
        /// lower case, start or end.
        /// </summary>
        private void TrackSession(object sender, SessionStatus status, int time, [CallerMemberName]string memberName = null)
        {
            if (!Configuration.TrackingEnabled)
            {
                return;
            }

            var targetArray = new List<KeyValuePair<string, string>>();
            targetArray.Add(new KeyValuePair<string, string>("t", "session"));
            targetArray.Add(new KeyValuePair<string, string>("cd", sender == null ? "null" : sender.ToString().Split('.').Last()));
            targetArray.Add(new KeyValuePair<string, string>("linkid", memberName));
            targetArray.Add(new KeyValuePair<string, string>("ea", "session"));
            targetArray.Add(new KeyValuePair<string, string>("sc", status.ToString().ToLower()));
            targetArray.Add(new KeyValuePair<string, string>("ev", time.ToString()));
            targetArray.Add(new KeyValuePair<string, string>("ni", "1"));

            // Sent at once so the session start or end is posted without waiting for the timer.
            AddData(new DataObject(targetArray, true), true);
        }

        /// <summary>
        /// Repeated starts are ignored until a stop, so AppStart followed by AppResume records one
        /// session start.
        /// </summary>
        private void StartSessionLogging()
        {
            if (_sessionLoggingStatus == SessionStatus.Start)
                return;

            _sessionLoggingStatus = SessionStatus.Start;

            if (VerboseDebug)
            {
            }

            // The start time is only set when a new session begins; StopSessionLogging measures
            // from here.
            _startTime = DateTime.Now;
            TrackSession(this, _sessionLoggingStatus, 0);
        }

        /// <summary>
        /// Repeated stops are ignored, so AppSuspend followed by AppExit reports one session end.
        /// </summary>
        private void StopSessionLogging()
        {
            if (_sessionLoggingStatus == SessionStatus.End)
            {
                return;
            }

            _sessionLoggingStatus = SessionStatus.End;

            if (VerboseDebug)
            {
            }

            _stopTime = DateTime.Now;
            // Seconds truncated: a start at 10:00:00 and a stop at 10:05:30.9 give 330.
            var timeUsed = (int)(_stopTime - _startTime).TotalSeconds;

            if (VerboseDebug)
            {
            }

            TrackSession(this, _sessionLoggingStatus, timeUsed);
        }

        #endregion

        /// <summary>
        /// Order matters: launch ticks first, then the first install check, then the session start,
        /// then the replay of any exception saved in an earlier run.
        /// </summary>
        public void AppStart()
        {
            if (VerboseDebug)
            {
            }

            // Register time
            RegisterAppIsLoading();

            CheckFirstInstall();

            StartSessionLogging();

            // The saved exception stays in settings until a successful private send calls
            // ClearException, so it is replayed on every AppStart until then.
            if (_settings.Contains(EXCEPTION_KEY))
            {
                if (VerboseDebug)
                {
                }

                var ex = _settings.Get<TelrotecExceptionObject>(EXCEPTION_KEY, null);
                TrackUnhandledException(ex.Sender, ex.Description, ex.Observation, ex.GUID, "AppStart");
            }
        }

        public void AppResume()
        {
            StartSessionLogging();

            if (VerboseDebug)
            {
            }
        }

        public void AppSuspend()
        {
            StopSessionLogging();

            if (VerboseDebug)
            {
            }
        }

        public void AppExit()
        {
            StopSessionLogging();

            if (VerboseDebug)
            {
            }
        }

        /// <summary>
        /// Stores one exception under a single key for replay on the next AppStart; a second call
        /// replaces the first.
        /// </summary>
        public void SaveException(object sender, string description, string observation, string guid)
        {
            var stateObject = new TelrotecExceptionObject()
            {
                // Kept as its text, the only form a report reads (cd): a sender such as a faulted
                // Task<T> cannot be serialized, its Result throws.
                Sender = sender?.ToString(),
                Description = description,
                Observation = observation,
                GUID = guid
            };

            // Written through the settings store, so the record survives the process ending before
            // it could be sent.
            _settings.Set(EXCEPTION_KEY, stateObject);

            if (VerboseDebug)
            {
            }
        }

        /// <summary>
        /// Called by SendAll after a successful private send; without a stored key it does nothing.
        /// </summary>
        public void ClearException()
        {
            if (_settings.Contains(EXCEPTION_KEY))
            {
                _settings.Remove(EXCEPTION_KEY);
            }
        }
    }
}
