/*
 * Start and stop hooks for a call well's duration tracking.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubCallDurationAwareCallWell
    {
        void Start();
        void Stop();
    }
}
