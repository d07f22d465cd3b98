/*
 * Gives an item's remote call status and hears when its remote button is deleted.
 */
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;

namespace DrameNix.Common.DialPadState
{
    public interface IRemoteStatusTracker
    {
        CallStatus GetRemoteStatus();
        void RemoteButtonDeleted();
    }
}
