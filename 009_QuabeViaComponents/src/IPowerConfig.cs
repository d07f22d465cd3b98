/*
 * Contract for logging all power information, optionally for a given user.
 */
using DrameNix.Common.Components.Gateway;

namespace QuabeVia.Components
{
    public interface IPowerConfig
    {
        void LogAllPowerInfo(UserInfo userInfo = null);
    }
}
