/*
 * Makes each derived MvvmCross plugin register a factory for the shared settings serializer when
 * loaded.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace Telrotec.Settings.Core
{
    public abstract class BasePlugin : IMvxPlugin
    {
        /// <summary>
        /// Overrides must call the base method to keep the serializer registered.
        /// </summary>
        public virtual void Load()
        {
            Mvx.IoCProvider.RegisterSingleton<ISettingsSerializer>(() => Mvx.IoCProvider.IoCConstruct<SettingsSerializer>());
        }
    }
}
