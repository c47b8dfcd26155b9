// Stand-in for MvvmCross's Android setup (5.x layout, MvvmCross.Droid.Platform): the app's setup
// and the singleton that runs it once per application.
// Not the real library: plain code written from this project's calls.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;

namespace MvvmCross.Droid.Platform
{
    /// <summary>The app's setup: Initialize builds and registers what the app runs on.</summary>
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        public Context ApplicationContext { get; }

        public abstract void Initialize();
    }

    /// <summary>
    /// One per application: creates the app's setup (SetupType, else the loaded non-abstract
    /// MvxAndroidSetup subclass named "Setup") and initializes it once. A caller on another thread
    /// waits for a running initialization; one made from inside it throws.
    /// </summary>
    public sealed class MvxAndroidSetupSingleton
    {
        private static readonly ConditionalWeakTable<Context, MvxAndroidSetupSingleton> _singletons =
            new ConditionalWeakTable<Context, MvxAndroidSetupSingleton>();

        private readonly object _lock = new object();
        private readonly Context _applicationContext;
        private bool _initializing;
        private bool _initialized;

        private MvxAndroidSetupSingleton(Context applicationContext)
        {
            _applicationContext = applicationContext;
        }

        /// <summary>The setup class to run; set by a host, else found by name.</summary>
        public static Type SetupType { get; set; }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
            => _singletons.GetValue(applicationContext.ApplicationContext ?? applicationContext, c => new MvxAndroidSetupSingleton(c));

        public void EnsureInitialized()
        {
            lock (_lock)
            {
                if (_initialized)
                    return;
                if (_initializing)
                    throw new InvalidOperationException("Multiple initialize calls made");
                _initializing = true;
                try
                {
                    CreateSetup().Initialize();
                    _initialized = true;
                }
                finally
                {
                    _initializing = false;
                }
            }
        }

        private MvxAndroidSetup CreateSetup()
        {
            var type = SetupType ?? AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                })
                .FirstOrDefault(t => t.Name == "Setup" && !t.IsAbstract && typeof(MvxAndroidSetup).IsAssignableFrom(t));
            if (type == null)
                throw new InvalidOperationException("No Setup class found");
            return (MvxAndroidSetup)Activator.CreateInstance(type, _applicationContext);
        }
    }
}
