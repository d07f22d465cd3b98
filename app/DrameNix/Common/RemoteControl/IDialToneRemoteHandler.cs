// Stands in for the DrameNix.Common.RemoteControl dial tone handler interface, which no part holds;
// written from CdtRemoteHandler, which implements it, and from the CTI message handlers, which call it.
using DrariRia.Dto;

namespace DrameNix.Common.RemoteControl
{
    /// <summary>
    /// Starts and releases remote calls that name a dial tone line rather than a button.
    /// </summary>
    public interface IDialToneRemoteHandler
    {
        void Start(InitiateCall initiateCallRequest);

        void Release(ReleaseCall releaseCallRequest);
    }
}
