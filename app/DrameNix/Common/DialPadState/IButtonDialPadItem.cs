/*
 * Full contract for a dial pad button. It gathers state, activity, push-to-talk, device, volume,
 * latching, priority and diagnostic-press interfaces, and adds the button's connection state,
 * selected audio device, signal, float, mute and recording hooks. It links back to its
 * IButtonStore and its ButtonArr. The two small interfaces below split reading the current and
 * previous state from setting it.
 */
using C9StateMachine;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using System;
using System.Threading.Tasks;
using DrameNix.Common.Models;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CallConnections;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;

namespace DrameNix.Common.DialPadState
{
    public interface IButtonDialPadItem : IStateAware, IActivityDialPadItem, IDialPadItem, IPushToTalk, IDeviceStatus, IVolumeControl, IConnectionUnderlying, IForceLatchable, IPriorizable, IDiagnosticProcessorButtonPressAware
    {
        Task ResetAudioDeviceSelected();
        AudioDeviceAvailable AudioDeviceSelected { get; }
        IConnectionState ConnectionState { get; }
        DateTime CallDurationStartTime { get; }
        bool IsGatewayButton { get; set; }
        bool Signal { get; set; }
        bool AutoSignal { get; set; }
        void SetSignal(bool signal);

        Task ToggleFloat();
        void UnsubscribeFromChannel();
        void TerminateComplianceOnButtonDeletion();
        void UpdatedPushToTalk(SocketObject socketObject);
        void SoUpdated(SocketObject socketObject);
        void AudioConnected();
        bool StateChangeAffectsRecording();
        bool IsMuted { get; set; }
        ICommand ToggleMuteCommand { get; }

        IButtonStore ButtonStore { get; }
        ButtonArr Button { get; }

        /// <summary>
        /// Both getters return IConnectionState, the same type as the ConnectionState property.
        /// </summary>
        IConnectionState GetCurrentState();
        IConnectionState GetPreviousState();
        bool GetPrivacy();
    }
}

#nullable enable

namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Covariant in T, so an IButtonState of a derived state type can be used as one of
    /// IConnectionState.
    /// </summary>
    public interface IButtonState<out T> where T : IConnectionState
    {
        T State { get; }
        T PreviousState { get; }
    }
}
#nullable restore

#nullable enable

namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Contravariant in T, so a setter accepting IConnectionState can stand in for one of a derived
    /// state. socketObject may be null.
    /// </summary>
    public interface IButtonSetState<in T> where T : IConnectionState
    {
        void SetState(T newState, SocketObject? socketObject);
    }
}

#nullable restore
