// Stand-in for MvvmCross (5.x layout): plugins, their loaders and the bootstrap actions that load them.
// Not the real library: plain code written from this project's calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MvvmCross.Platform.Plugins
{
    public interface IMvxPlugin
    {
        void Load();
    }

    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    public interface IMvxPluginManager
    {
        void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader, new();
        void EnsurePlatformAdaptionLoaded<TLoader>() where TLoader : IMvxPluginLoader;
        void RegisterPlatformPlugin(Type loaderType, Type pluginType);
    }

    /// <summary>
    /// Loads each plugin once. A loader's platform adaption is the plugin type registered for it,
    /// else, by convention, "{loader namespace}.Droid.Plugin" in the assembly "{loader assembly}.Droid".
    /// </summary>
    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly HashSet<Type> _loaded = new HashSet<Type>();
        private readonly HashSet<Type> _adaptionsLoaded = new HashSet<Type>();
        private readonly Dictionary<Type, Type> _platformPlugins = new Dictionary<Type, Type>();

        public void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader, new()
        {
            if (!_loaded.Add(typeof(TLoader)))
                return;
            var instance = typeof(TLoader).GetField("Instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
            ((IMvxPluginLoader)(instance ?? new TLoader())).EnsureLoaded();
        }

        public void RegisterPlatformPlugin(Type loaderType, Type pluginType) => _platformPlugins[loaderType] = pluginType;

        public void EnsurePlatformAdaptionLoaded<TLoader>() where TLoader : IMvxPluginLoader
        {
            var loaderType = typeof(TLoader);
            if (!_adaptionsLoaded.Add(loaderType))
                return;
            if (!_platformPlugins.TryGetValue(loaderType, out var pluginType))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(loaderType.Assembly.GetName().Name + ".Droid");
                }
                catch (System.IO.FileNotFoundException)
                {
                    throw new InvalidOperationException("No platform adaption found for " + loaderType.FullName);
                }
                pluginType = assembly.GetType(loaderType.Namespace + ".Droid.Plugin", true);
            }
            ((IMvxPlugin)Activator.CreateInstance(pluginType)).Load();
        }
    }

    public interface IMvxBootstrapAction
    {
        void Run();
    }

    public class MvxPluginBootstrapAction<TLoader> : IMvxBootstrapAction where TLoader : IMvxPluginLoader, new()
    {
        public virtual void Run()
        {
            Load(Mvx.Resolve<IMvxPluginManager>());
        }

        protected virtual void Load(IMvxPluginManager manager)
        {
            manager.EnsurePluginLoaded<TLoader>();
        }
    }

    public class MvxLoaderPluginBootstrapAction<TLoader, TPlugin> : MvxPluginBootstrapAction<TLoader>
        where TLoader : IMvxPluginLoader, new() where TPlugin : IMvxPlugin
    {
        protected override void Load(IMvxPluginManager manager)
        {
            manager.RegisterPlatformPlugin(typeof(TLoader), typeof(TPlugin));
            base.Load(manager);
        }
    }
}
