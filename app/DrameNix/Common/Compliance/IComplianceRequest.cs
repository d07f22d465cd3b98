/*
 * Carries one compliance step's inputs: logging, gateway and refresh-login services, the listener
 * to notify, previous and current socket objects and states, call identifiers, recording details
 * and the request reason. TState is declared out, so it appears only in getters, and a request
 * over a derived state type converts to one over its base type.
 */
using C9Logging.Contracts;

using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;

using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Gateway;

namespace DrameNix.Common.Compliance
{
    public interface IComplianceRequest<out TState>
    {
        ILogService LogService { get; }
        IGatewayService GatewayService { get; }
        IRefreshLoginService RefreshLoginService { get; }

        ICallComplianceListener Listener { get; }

        SocketObject PreviousSocketObject { get; }
        SocketObject CurrentSocketObject { get; }

        TState PreviousState { get; }
        TState CurrentState { get; }

        string C9ReferenceNumber { get; }
        string UserName { get; }
        string VcId { get; }
        string VcInstId { get; }
        string UsID { get; }
        string RecordingFileName { get; }
        string Version { get; }
        bool OpusVad { get; }
        bool IsRecorded { get; }
        RecordingChannelizedMode RecordingChannelizedMode { get; }
        string ButtonLabel { get; }

        Session MeCurrentSession { get; }
        AudioDeviceTarget SelfActiveAudioDevice { get; }

        ComplianceRequestReason ComplianceRequestReason { get; }

        bool SanityCheckHasError();
    }
}
