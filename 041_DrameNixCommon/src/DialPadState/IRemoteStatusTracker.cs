/*
 * Reports the remote call status and is told when the remote button is deleted.
 */
using DrariRia.Dto;

namespace DrameNix.Common.DialPadState
{
    public interface IRemoteStatusTracker
    {
        CallStatus GetRemoteStatus();
        void RemoteButtonDeleted();
    }
}
