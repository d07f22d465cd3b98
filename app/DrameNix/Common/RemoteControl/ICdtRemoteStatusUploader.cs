// Stands in for the DrameNix.Common.RemoteControl dial tone status uploader, which no part holds;
// written from CdtRemoteStatusUploader, which implements it, and from the line appearances and the
// so parsing service, which call it. Services/IRemoteStatusUploader is the older form.
using DrariRia.Dto;

namespace DrameNix.Common.RemoteControl
{
    /// <summary>
    /// Builds and sends the status change of a dial tone line appearance of type TK from a previous
    /// state to a current one.
    /// </summary>
    public interface ICdtRemoteStatusUploader<in T, TK>
    {
        /// <summary>
        /// isDelete is true when the appearance is being removed.
        /// </summary>
        void SendStatusUpdate(IRemoteControllerManager remoteControllerManager, TK appearance, T previousState, T currentState, bool isDelete = false);
        CallStatus GenerateStatusUpdate(string c9Ref);
    }
}
