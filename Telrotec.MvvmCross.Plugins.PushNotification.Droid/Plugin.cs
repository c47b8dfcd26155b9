using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using Telrotec.MvvmCross.Plugins.PushNotification.Droid.Helpers;
using Telrotec.MvvmCross.Plugins.PushNotification.Helpers;

namespace Telrotec.MvvmCross.Plugins.PushNotification.Droid
{
    /// <summary>
    ///     Registers the IPushNotification, IPushUtils and IHash implementations as Mvx singletons.
    /// </summary>
    /// <seealso cref="IMvxPlugin" />
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            // IocConstruct builds each instance right away, so ITokenService and ISessionManager
            // must already be registered before Load runs.
            Mvx.RegisterSingleton<IPushUtils>(Mvx.IocConstruct<PushMessageUtils>());
            Mvx.RegisterSingleton<IPushNotification>(Mvx.IocConstruct<PushNotification>());
            Mvx.RegisterSingleton<IHash>(Mvx.IocConstruct<Hash>());
        }
    }
}
