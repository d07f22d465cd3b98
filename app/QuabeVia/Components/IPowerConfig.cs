using System.Collections.Concurrent;
using System.Management;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;

namespace QuabeVia.Components
{
    /// <summary>
    /// Class used to get system power configuration and save it in the trace.
    /// This allows IT to see when the laptop's power has been configured in a way
    /// that the trader app won't perform well, such as when the Power Scheme is set
    /// to "Power Saver" or "Reduce performance to save power".
    /// </summary>
    public interface IPowerConfig
    {
        /// <summary>
        /// userInfo is optional and defaults to null.
        /// </summary>
        void LogAllPowerInfo(UserInfo userInfo = null);
    }
}
