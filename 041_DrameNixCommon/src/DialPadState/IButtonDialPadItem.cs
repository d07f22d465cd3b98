/*
 * Contract for a dial pad button that gathers the busy/offline, activity, identity, search,
 * push-to-talk, device, volume, latching, priority, diagnostic and button state interfaces, and
 * adds gateway setup, signalling, audio device, mute and connection state access.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState.CallConnections;
using C9StateMachine;
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.DialPadState
{
    public interface IButtonDialPadItem : IStateAware, IActivityDialPadItem, IIdSpecific, ISearchResult, IPushToTalk,
        IDeviceStatus, IVolumeControl, IConnectionUnderlying, IForceLatchable, IPriorizable, IDiagnosticProcessorButtonPressAware, IButtonState
    {
        Task ResetAudioDeviceSelected();
        AudioDeviceAvailable AudioDeviceSelected { get; }
        DateTime CallDurationStartTime { get; }
        bool IsGatewayButton { get; set; }
        string ArIdentifier { get; }
        bool Signal { get; set; }
        bool AutoSignal { get; set; }

        /// <summary>
        /// initGateway defaults to true, while globalMute, privacy and enableAudiohistory must
        /// always be passed.
        /// </summary>
        void InitializeGateway(bool globalMute, bool privacy, bool enableAudiohistory, bool initGateway = true);
        void SetSignal(bool signal);
        Task ToggleFloat();
        void UnsubscribeFromChannel();
        void TerminateComplianceOnButtonDeletion();
        void UpdatedPushToTalk(SocketObject socketObject);
        void SoUpdated(SocketObject socketObject);
        void AudioConnected();
        bool StateChangeAffectsRecording();
        bool IsMuted { get; set; }
        System.Windows.Input.ICommand ToggleMuteCommand { get; }
        System.Windows.Input.ICommand OpenContextMenuCommand { get; }
        System.Windows.Input.ICommand CallwellDotsOpenContextMenuCommand { get; }
        /// <summary>
        /// Points back to the IButtonStore whose Buttons sequence holds items of this type.
        /// </summary>
        IButtonStore ButtonStore { get; }
        ButtonArr Button { get; }

        /// <summary>
        /// GetCurrentState and GetPreviousState return IConnectionState, which is the state type
        /// IActivityRecordGenerator is constrained to.
        /// </summary>
        IConnectionState GetCurrentState();
        IConnectionState GetPreviousState();
        bool GetPrivacy();
    }
}
