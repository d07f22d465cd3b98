/*
 * Declares four void operations around backend disconnect, log-off, audit trail and relogin.
 */
namespace DrameNix.Common.Components.Core
{
    public interface IBackendConnectivityService
    {
        void RequestLogOffOnBackendDisconnect();
        void AddAuditTrail(bool triggeredByButtonClick = false);
        void BackendDisconnectForceLogOut();
        void OnRelogin();
    }
}
