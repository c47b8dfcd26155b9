/*
 * Contract for holding a landscape URL and sending the device token.
 */
using Telrotec.Settings.Core;
using Telralia.Core.Utils;

namespace Telralia.Core
{
    public interface ISessionHandler
    {
        string LandscapeURL { get; set; }
        void SendDeviceToken (string userId);


    }
}
