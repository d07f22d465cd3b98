// Stands in for the DrameNix.Common.RemoteControl status uploader of the standard buttons, which no
// part holds; written from ShoutDownRemoteStatusUploader, which implements it, and from the shout
// down button, which calls it. Services/IRemoteStatusUploader is the older form.
using DrariRia.Dto;
using MineTra.Contracts.Gateway.Models;

namespace DrameNix.Common.RemoteControl
{
    /// <summary>
    /// Builds and sends the status change of a button of type TK from a previous state to a current
    /// one.
    /// </summary>
    public interface IStandardRemoteStatusUploader<in T, TK>
    {
        /// <summary>
        /// isDelete is true when the button is being removed.
        /// </summary>
        void SendStatusUpdate(IRemoteControllerManager remoteControllerManager, TK button, T previousState, T currentState, SocketObject socketObject, bool isDelete = false);
        CallStatus GenerateStatusUpdate(string c9Ref);
    }
}
