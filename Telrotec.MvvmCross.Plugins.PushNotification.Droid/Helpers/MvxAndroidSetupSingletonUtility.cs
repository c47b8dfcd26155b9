/*
 * Serializes MvvmCross Android setup so that callers arriving during an initialization wait for it
 * instead of starting another. The first caller creates the waiter list, which marks an
 * initialization as in progress. It then retries EnsureInitialized every 500 ms until a call
 * returns without throwing. On success it detaches the list and completes every recorded waiter on
 * the application's synchronization context, so callers arriving afterwards see a null list and
 * start a fresh attempt.
 */
using Android.App;
using Android.Content;
using Android.Util;
using MvvmCross.Droid.Platform;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers
{
    public static class MvxAndroidSetupSingletonUtility
    {
        /// <summary>
        /// Non-null only while a first caller is inside the retry loop; each later caller adds a
        /// task source here and awaits it.
        /// </summary>
        private static List<TaskCompletionSource<bool>> s_awaitingInitializers;

        private static readonly string Tag = typeof(MvxAndroidSetupSingletonUtility).FullName;

        public static async Task SafeEnsureInitialized(Context context)
        {
            if (s_awaitingInitializers != null)
            {
                var awaitableTcs = new TaskCompletionSource<bool>();
                s_awaitingInitializers.Add(awaitableTcs);
                Log.Debug(Tag, "SafeEnsureInitialized: Adding waiter, waiting count = " + s_awaitingInitializers.Count);
                // Resumes only once the first caller succeeds, because the task source is only
                // ever given a result and never an exception.
                await awaitableTcs.Task;
                return;
            }
            
            Log.Debug(Tag, "SafeEnsureInitialized: No current waiters");
            s_awaitingInitializers = new List<TaskCompletionSource<bool>>();
            while (true)
            {
                try
                {
                    // Use application context to ensure it is configured for proper target encoding

                    if (Application.Context != null)
                    {
                        // Prefers the application context and falls back to the caller's context
                        // only when the application context is null.
                        MvxAndroidSetupSingleton.EnsureSingletonAvailable(Application.Context)
                                                .EnsureInitialized();
                    }
                    else
                    {
                        MvxAndroidSetupSingleton
                            .EnsureSingletonAvailable(context)
                            .EnsureInitialized();
                    }

                    if (s_awaitingInitializers != null)
                    {
                        // The list is detached before posting, so a caller arriving after this
                        // point starts its own run instead of joining one that has already
                        // finished.
                        var copy = s_awaitingInitializers;
                        s_awaitingInitializers = null;
                        Application
                            .SynchronizationContext
                            .Post(_ =>
                            {
                                foreach (var awaiter in copy)
                                {
                                    awaiter.SetResult(true);
                                }
                            }, null);
                    }

                    return;
                }
                catch (Exception exception)
                {
                    // Any exception is treated as a concurrent initialization and retried, so the
                    // loop ends only through the successful return above.
                    Log.Debug(Tag, "Caught Exception, assuming it is 'Multiple initialize calls made': " + exception);
                }

                await Task.Delay(500);
            }
        }
    }
}
