/*
 * Contract for starting and stopping transmit-service monitoring at login and logoff.
 */
namespace DrameNix.Common.Components.C9Media
{
    public interface IC9MediaReportingService
    {
        void OnLogin();
        void OnLogOff();
        bool IsTransmitServiceRunning();
    }
}
