/*
 * Models a TV audio button on the dial board. UI clicks, hardware key-downs and diagnostic calls
 * all go through Invoke. Invoke hands a TvAudioConnectionRequest to the button store's connection
 * strategy and applies the strategy's result in the ExecuteResult callback. That callback moves
 * the button between Idle and UBusy: it subscribes through the gateway with a chosen device,
 * switches device while subscribed, or unsubscribes and restores the default device. Each real
 * State change and each volume change pushes the button to the cloud hub service, while the
 * advanced-settings, user and float members throw NotSupportedException or return fixed values.
 */
namespace C9CallTypes.TvAudio;

using MineTra.Contracts;
using C9CallTypes.CloudDialTone.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.RequestInvitation;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9StateMachine;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using C9Logging.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.TvAudio.Contracts;

public class TvAudioViewModel : ButtonViewModel, ITvAudioViewModel
{
    /// <summary>
    /// Backing field for State, written only through the State setter so that PreviousState is
    /// recorded on every real change.
    /// </summary>
    private TvAudioState _state;
    private readonly IContainerProvider _containerProvider;
    /// <summary>
    /// Backing field for Subscribed, which is set true when Invoke subscribes and false when it
    /// unsubscribes.
    /// </summary>
    private bool _subscribed;

    public TvAudioViewModel(
        ILogService logService,
        IGatewayService gatewayService,
        IAudioControl audioControl,
        IButtonBoardService buttonBoardService,
        IApplicationSettingsCacheService applicationSettingsCacheService,
        IUserPreferenceCacheService userPreferenceCacheService,
        IRefreshLoginService refreshLoginService,
        IAssemblyService assemblyService,
        IButtonStore buttonStore,
        IWaveFileExpirationManager waveFileExpirationManager,
        IAudioDeviceManager audioDeviceManager,
        IInvitationService invitationService,
        IDispatcherProvider dispatcherProvider,
        ITaskFactory taskFactory,
        IProtobufService protobufService,
        IEventAggregator eventAggregator,
        INotificationService notificationService,
        IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
        ICloudHubService cloudHubService,
        IPaginationFloatManager paginationFloatManager,
        IContainerProvider containerProvider,
        IUIClickModeService uiClickModeService)
        : base(
            logService,
            gatewayService,
            audioControl,
            buttonBoardService,
            applicationSettingsCacheService,
            userPreferenceCacheService,
            refreshLoginService,
            assemblyService,
            buttonStore,
            waveFileExpirationManager,
            audioDeviceManager,
            invitationService,
            dispatcherProvider,
            taskFactory,
            protobufService,
            eventAggregator,
            notificationService,
            buttonBoardPreferenceCacheService,
            cloudHubService,
            paginationFloatManager,
            uiClickModeService)
    {
        this._containerProvider = containerProvider;
        // A null parameter means a plain press; any other value makes the press latching and is
        // passed as the device only if it is an AudioDeviceTarget.
        this.InvokeAction = o => this.Invoke(o is null ? CompositeInvokeMode.Toggle : CompositeInvokeMode.Connect, InvokeSource.Ui, o as AudioDeviceTarget?);

        // Assigning State records the old backing value as PreviousState and notifies the cloud
        // hub, so PreviousState is reset to Idle on the next line to start both at Idle.
        this.State = TvAudioState.Idle;
        this.PreviousState = TvAudioState.Idle;
    }

    public TvAudioState PreviousState { get; set; }

    public TvAudioState State
    {
        get => this._state;
        set
        {
            // States are compared with AreEqual, so a repeated value raises no change events and
            // sends no cloud hub update.
            if (!value.AreEqual(this.State))
            {
                // PreviousState must be captured before SetProperty overwrites the backing field.
                this.PreviousState = this.State;
                // SetProperty raises the State change notification after the new value is stored.
                this.SetProperty(ref this._state, value);
                // ConnectionState mirrors State, so binding listeners on it are told separately.
                this.RaisePropertyChanged(nameof(this.ConnectionState));
                // Every real state change pushes this button to the cloud hub, so remote views
                // follow Idle, UBusy and Offline transitions.
                this.CloudHubService.UpdateButton(this);
            }
        }
    }

    /// <summary>
    /// This call type is also the key used to ask AudioDeviceManager for the target and default
    /// devices in Invoke.
    /// </summary>
    public override CallType CallType => CallType.TvAudio;

    /// <summary>
    /// TV audio buttons never float; assigned values are ignored.
    /// </summary>
    public override bool AllowFloat
    {
        get => false;
        set
        {
        }
    }

    public override int SortPriority => 8;

    public override void ShowAdvancedSettings()
    {
        // TV audio has no advanced settings editor, so callers must not open one for this button
        // type.
        throw new NotSupportedException();
    }

    public override void ApplySettings(QuabeVia.Components.DialBoard.Button.AdvancedSettings.Settings settings)
    {
        throw new NotSupportedException();
    }

    protected override void VolumeChanged(int oldVolume, int newVolume)
    {
        // Equal volumes send nothing, so only an actual level change updates the cloud hub.
        if (oldVolume != newVolume)
        {
            this.CloudHubService.UpdateButton(this);
        }
    }

    protected override ButtonUser GetButtonUser(Session session, BtnInfo info)
    {
        // No per-user button information is built for TV audio, so this throws for any session and
        // info.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Sets only AudioDeviceType from the session; it does not change State.
    /// </summary>
    protected override void SetDeviceFromSo(Session me)
    {
        // Only the exact lowercase session device codes map to a side; anything else, including
        // null, clears the device.
        if (me.Dev == "lhs")
        {
            this.AudioDeviceType = AudioDeviceTarget.LeftHandset;
        }
        else if (me.Dev == "rhs")
        {
            this.AudioDeviceType = AudioDeviceTarget.RightHandset;
        }
        else
        {
            this.AudioDeviceType = AudioDeviceTarget.None;
        }
    }

    /// <summary>
    /// Offline is true only while State equals TvAudioState.Offline.
    /// </summary>
    public override bool IsOffline => this.State == TvAudioState.Offline;

    public override IConnectionState GetCurrentState()
    {
        // Returns the same object as ConnectionState, so both views of the state always agree.
        return this.State;
    }

    public override IConnectionState GetPreviousState()
    {
        return this.PreviousState;
    }

    public override void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null)
    {
        // Maps connect null to Toggle, true to Connect and false to Disconnect; for example,
        // connect false with a right-handset device requests Disconnect on that device, tagged as
        // coming from the diagnostic processor.
        Invoke(connect.HasValue ? (connect.Value ? CompositeInvokeMode.Connect : CompositeInvokeMode.Disconnect) : CompositeInvokeMode.Toggle, InvokeSource.DiagnosticProcessor, device);
    }

    public override bool GetPrivacy()
    {
        // TV audio never reports privacy, whatever the state.
        return false;
    }

    public override void UpdateActivitiesOnFloat()
    {
        throw new NotSupportedException();
    }

    public override bool GetIsReadyForCallWell()
    {
        throw new NotSupportedException();
    }

    public override IConnectionState ConnectionState => this.State;

    /// <summary>
    /// Returns whether the press was handled; with key-down the toggle is still issued even though
    /// false is returned.
    /// </summary>
    public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
    {
        if (isKeyDown)
        {
            // Only key-down acts; key-up is ignored and the press is always reported as unhandled.
            this.Invoke(CompositeInvokeMode.Toggle, InvokeSource.Hardware, audioDeviceTarget);
        }

        return false;
    }

    /// <summary>
    /// The connection strategy chosen by the button store decides what the press means; this method
    /// only applies the result it hands back through ExecuteResult.
    /// </summary>
    public void Invoke(CompositeInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
    {
        // Presses are dropped while the gateway is reconnecting rather than queued.
        if (this.GatewayService.Reconnecting)
        {
            return;
        }

        // The request carries the source, this button, the mode and the optional device, so the
        // strategy can tell a UI toggle from a latching connect.
        this.ButtonStore.OnConnectionStrategyInvoke<TvAudioConnection, TvAudioConnectionResult>(new TvAudioConnectionRequest(invokeSource, this, invokeMode, audioDeviceTarget)
        {
            ExecuteResult = r =>
            {
                // A result with a connect target subscribes or switches device; a result without
                // one means unsubscribe.
                if (r.ToConnect is {})
                {
                    if (this.State.IsIdle)
                    {
                        // A device given with the press takes priority over the manager's target
                        // device for this call type.
                        var device = audioDeviceTarget ?? this.AudioDeviceManager.GetTargetDevice(this.CallType);
                        // AudioDeviceType takes the device from the strategy result, while the
                        // subscription below uses the device picked on the previous line.
                        this.AudioDeviceType = r.ToConnect.Device;
                        // The subscription is sent as a one-item batch built from this button.
                        this.GatewayService.SubscribeMultipleTvAudios( new List<SubscribeItem>{this.ToBatchSubscribeItem( false )}, device);
                        // Moving to UBusy also records Idle as PreviousState and notifies the
                        // cloud hub through the State setter.
                        this.State = TvAudioState.UBusy;
                        this.DeviceInUse = true;
                        this.Subscribed = true;
                    }
                    else if (r.IsSwitchingDevice && this.State.IsUBusy)
                    {
                        this._logService.Info($"Calling GatewayService.SwitchDevice Device={r.ToConnect.Device}, C9RefNum={this.Button.C9RefNum}");
                        // A switch happens only when the result is flagged as switching and the
                        // button is already subscribed; in any other state a connect result with a
                        // device is ignored.
                        this.GatewayService.SwitchDevice(this.C9RefNum, r.ToConnect.Device);
                        this.AudioDeviceType = r.ToConnect.Device;
                    }
                }
                else
                {
                    // Unsubscribing happens only from the subscribed state, so a repeated release
                    // is a no-op.
                    if (this.State.IsUBusy)
                    {
                        // Unsubscribing goes through the gateway before the state drops to Idle.
                        this.GatewayService.UnsubscribeFromChannel(this.Button);
                        this.State = TvAudioState.Idle;
                        this.DeviceInUse = false;
                        // After release the button reverts to the default device for this call
                        // type, not the one last used.
                        this.AudioDeviceType = this.AudioDeviceManager.GetDefaultDevice(this.CallType);
                        this.Subscribed = false;
                    }
                }
            },
        });
    }

    public void Initialize()
    {
        // Volume is loaded from settings here rather than in the constructor, so it stays unset
        // until Initialize is called.
        this.Volume = this.GetVolumeFromSettings();
    }

    public bool Subscribed
    {
        get => this._subscribed;
        // SetProperty raises a change only when the value differs, so repeating the same flag
        // raises nothing.
        set => this.SetProperty(ref this._subscribed, value);
    }
}
