/*
 * Sets up the cloud dial tone manager when a user logs in and turns call-release results and
 * gateway instant-message responses into gateway actions. OnLogin resolves its services lazily and
 * hooks the button store's release event and the wave-file expiry event. It then builds one
 * extension model per user extension and one speed-dial model per contact, and hands the resulting
 * buttons to the cloud hub and button board services. Subscription then runs either per extension
 * or in batches, grouped by whether file recording is needed. The response handlers pass requests
 * to the button store's connection strategy and apply the resulting mute, drop, transfer or volume
 * changes through the gateway service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Group.Connection;
using C9CallTypes.Group.Contracts;
using C9ButtonBoard.Contracts;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia;
using DrariRia.Dto;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Community;
using DrameNix.Contracts;
using DrameNix.Contracts.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using QuabeVia.Components.DialBoard.Button;
using Google.Protobuf;
using Newtonsoft.Json;
using Prism.Regions;
using Loggers = C9Logging.Contracts.Loggers;

namespace C9CallTypes.CloudDialTone.Services;

public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
{
    public ObservableCollection<ICdtSpeedDialViewModel> SpeedDials { get; }
    public IList<ICdtExtensionViewModel> Extensions { get; }

    /// <summary>
    /// Extensions are built before speed dials because Validate checks each speed dial's default
    /// outbound extension against the Extensions list. Both collections must be filled before the
    /// cloud hub and button board setup calls below.
    /// </summary>
    public void OnLogin()
    {
        // Each Lazy defers container resolution until its first Value access; the event
        // subscriptions just below force the button store and wave file manager to resolve at
        // once.
        _callHistoryService = new Lazy<ICallHistoryService>(() => _containerProvider.Resolve<ICallHistoryService>());
        _buttonStore = new Lazy<IButtonStore>(() => _containerProvider.Resolve<IButtonStore>());
        _groupStore = new Lazy<IGroupStore>(() => _containerProvider.Resolve<IGroupStore>());
        _waveFileExpirationManager = new Lazy<IWaveFileExpirationManager>(() => _containerProvider.Resolve<IWaveFileExpirationManager>());

        // Release results from the button store are routed to ButtonStoreOnOnReleaseCall, which
        // turns them into disconnect, mute, device-switch and hold calls on the gateway.
        _buttonStore.Value.OnReleaseCall += ButtonStoreOnOnReleaseCall;
        _waveFileExpirationManager.Value.WaveFileExpired += RotateAudioRecordingFileByDevice;

        UseUnsupervisedConference = _userInfoCacheService.Value.IsCdtUnsupervisedConference;

        // Extensions
        if (ExtensionService?.Extensions?.UserExtensions != null)
        {
            // Each user extension yields one CdtExtensionModel sharing this manager and the same
            // service instances; the whole block is skipped when the service, its extension data
            // or the user list is null.
            foreach (var userExtension in ExtensionService.Extensions.UserExtensions)
            {
                var extension = new CdtExtensionModel(_logService,
                    _userPreferenceCacheService,
                    _dispatcherProvider,
                    _taskFactory,
                    _applicationSettingsCacheService,
                    _appSettingsService,
                    _gatewayService,
                    AudioDeviceManager,
                    _buttonStore.Value,
                    _soundPlayer,
                    this,
                    _notificationService,
                    _paginationFloatManager,
                    _cloudHubService,
                    _protobufService,
                    _callHistoryService.Value,
                    _warningToneService,
                    RecordingOnDemandService, 
                    _uiClickModeService,
                    _unsupervisedConferenceManager,
                    userExtension,
                    _buttonBoardService,
                    _remoteControllerManager.Value,
                    _cdtRemoteStatusUploader,
                    _audioPlayerFactory);

                Extensions.Add(extension);

                _logService.Log(LogLevel.Debug, $"UserExtension - Id: {userExtension.Id}, No: {userExtension.ExtensionNumber}, RecordingOption: {userExtension.RecordingOption}");
            }
        }      

        // This is a deferred LINQ query, so it is evaluated on each enumeration and reflects later
        // changes to Extensions or to IsOutboundChannel.
        OutboundExtensions = Extensions.Where(x => x.IsOutboundChannel);

        // Speed dials
        foreach (var speedDialInfo in ContactsRepository.Contacts)
        {
            // The contact is cast with as, so any contact that is not a ContactInfo reaches the
            // model as null.
            var model = new CdtSpeedDialModel(_logService, _gatewayService, _buttonStore.Value, _groupStore.Value, this, _paginationFloatManager,
                speedDialInfo as ContactInfo, _cloudHubService, _userPreferenceCacheService, RecordingOnDemandService, _uiClickModeService, _buttonBoardService, _userInfoCacheService);
            Validate(model, Extensions);
            SpeedDials.Add(model);
        }
        
        _dialPlanService.Setup();
        
        // Union merges speed dials with every appearance of every extension and drops items that
        // are equal under default equality.
        _cloudHubService.SetupButtons(SpeedDials.OfType<IDialPadItem>().Union(Extensions.SelectMany(e => e.Appearances)));

        // OfType passes on only the extensions that implement IAppearanceExtension<IAppearance>;
        // others are left out of the button board.
        _buttonBoardService.InitializeCdt(SpeedDials.OfType<IDialPadItem>().ToList(), Extensions.OfType<IAppearanceExtension<IAppearance>>().ToList());

        LoadExtensionDivertStatus();
    }

    public void SubscribeToExtensions()
    {
        foreach (var extension in Extensions)
        {
            extension.Subscribe();
        }
    }

    /// <summary>
    /// Only provisioned extensions take part, and each runs SetupBatchSubscribe before its
    /// appearances are converted. ToLookup forces the whole query, so the setup runs for every
    /// provisioned extension, even one with no appearances. Example: extension A with On and B and
    /// C with Off give two gateway calls, one flagged true with A's appearances and one flagged
    /// false with B's and C's. An empty input makes no gateway call.
    /// </summary>
    public void SubscribeToExtensionsBatch(IEnumerable<ICdtExtensionViewModel> extensions)
    {
        var appearanceGroups = extensions
            .Where(x => x.IsProvisioned)
            .SelectMany(extension =>
            {
                extension.SetupBatchSubscribe();

                return extension.Appearances.Select(appearance =>
                {

                    bool needFileRecording;

                    // On and InitiallyOn need file recording; any other option does not.
                    switch (extension.ButtonRecordingOption)
                    {
                        case ButtonRecordingOption.On:
                        case ButtonRecordingOption.InitiallyOn:
                            needFileRecording = true;
                            break;
                        default:
                            needFileRecording = false;
                            break;
                    }

                    return (needFileRecording, appearance.ToBatchSubscribeItem());
                });
            })
            .ToLookup(x => x.needFileRecording, x => x.Item2);

        foreach (var appearanceGroup in appearanceGroups)
        {
            _gatewayService.SubscribeMultipleCdts(appearanceGroup.ToList(), appearanceGroup.Key);
        }
    }
    
    /// <summary>
    /// Resets the speed dial's default extension only when no entry in the Extensions property
    /// matches its DefaultOutboundExtension. Example: default 2001 with extensions 2000 and 2002
    /// makes All true, so the check does not return and the reset runs. If 2001 exists, All is
    /// false and the method returns. An empty Extensions list always causes a reset.
    /// </summary>
    private void Validate(CdtSpeedDialModel speedDial, IList<ICdtExtensionViewModel> extensions)
    {
        // validate that speed dial default outbound extension exists otherwise reset to the default selection
        if (!Extensions.All(x => x.ExtensionNumber != speedDial.Contact.DefaultOutboundExtension))
        {
            return;
        }

        speedDial.SetDefaultSelectedExtension();
    }
    
    /// <summary>
    /// Restores each leg two of the base leg, the base leg itself and the given leg two to their
    /// own stored volume and unmutes them. ToList iterates a copy, so a change to ConferenceLegTwos
    /// during the gateway calls cannot break the loop.
    /// </summary>
    private void ResetVolumes(ICdtExtensionAppearanceModel baseLeg, ICdtExtensionAppearanceModel legTwo)
    {
        foreach (var leg in baseLeg.ConferenceLegTwos.ToList())
        {
            _gatewayService.DirectSetChannelVolume(leg.C9RefNum, leg.GetVolume());
            _gatewayService.MuteChannel(leg.C9RefNum, false);
        }
        
        _gatewayService.DirectSetChannelVolume(baseLeg.C9RefNum, baseLeg.GetVolume());
        _gatewayService.MuteChannel(baseLeg.C9RefNum, false);
        
        _gatewayService.DirectSetChannelVolume(legTwo.C9RefNum, legTwo.GetVolume());
        _gatewayService.MuteChannel(legTwo.C9RefNum, false);
    }
    
    private void ProcessCompleteSfuConferenceResponseIm(InstantMessage msg)
    {
        // The callback's request is cast with as, so a request of any other type reaches the
        // processing method as null.
        _buttonStore.Value.ResponseReceived(msg, request => ProcessCompleteSfuConferenceResponse(request as CdtCompleteConferenceTransferRequest));
    }

    private void ProcessCompleteUnsupervisedConferenceResponseIm(InstantMessage msg)
    {
        _buttonStore.Value.ResponseReceived(msg, request => ProcessCompleteUnsupervisedConferenceResponse(request as CdtCompleteConferenceTransferRequest));
    }
    
    /// <summary>
    /// Only a failure is acted on here, by logging and showing an error notification; a successful
    /// split needs no further step.
    /// </summary>
    private void ProcessSplitLegTwoResponse(InstantMessage msg)
    {
        if (msg.Status == InstantMessageStatus.Failed)
        {
            _logService.Warn($"Failed to split conference leg2 C9ref = {msg.Ref}");
            _notificationService.Publish("Failed to split sub conference call", NotificationLevel.Error);
        }
    }
    
    private void ProcessCompleteTransferResponse(InstantMessage msg)
    {
        var baseLeg = Extensions.SelectMany(e => e.Appearances).FirstOrDefault(a => a.C9RefNum == msg.VcName);

        // A failure runs the strategy in FailCompleteTransfer mode and returns. Success runs
        // CompleteTransfer with the same ref, base and target.
        if (msg.Status == InstantMessageStatus.Failed)
        {
            _logService.Warn($"Transfer Failed {msg.StatusMsg}");
            _notificationService.Publish("Transfer Failed", NotificationLevel.Error);
            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtConfTransferResponseResult>(new CdtConfTransferResponseRequest(msg.Ref, msg.Base, msg.Target, CloudDialToneInvokeMode.FailCompleteTransfer, InvokeSource.GatewayInstantMessageResponse));
            return;
        }
        
        _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtConfTransferResponseResult>(new CdtConfTransferResponseRequest(msg.Ref, msg.Base, msg.Target, CloudDialToneInvokeMode.CompleteTransfer, InvokeSource.GatewayInstantMessageResponse));
    }
    
    private void ProcessAutoDropResponse(InstantMessage msg)
    {
        // The drop request is keyed by the sender's socket id; a failure is only logged.
        if (msg.Status == InstantMessageStatus.Ok)
        {
            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(new CdtUnsupervisedConferenceImActionRequest(msg.FromSocketId, CloudDialToneImInvokeMode.Drop, InvokeSource.UnsupervisedConferencePeerRequest));
        }
        else
        {
            _logService.Warn($"Drop conference failed socketId:{msg.FromSocketId}");
        }
    }
    
    private void ProcessMuteResponse(InstantMessage msg)
    {
        if (msg.Status == InstantMessageStatus.Ok)
        {
            // The message text is compared case-insensitively with the Mute action string. Any
            // other text, including the unmute action, leads to Unmute mode.
            var mute = string.Equals(msg.Msg, _cdtInstantMessageService.GetActionStringByEnum(CdtInstantMessageService.CdtConferenceAction.Mute), StringComparison.InvariantCultureIgnoreCase);

            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtUnsupervisedConferenceActionResult>(new CdtUnsupervisedConferenceImActionRequest(msg.FromSocketId, mute ? CloudDialToneImInvokeMode.Mute : CloudDialToneImInvokeMode.Unmute, InvokeSource.UnsupervisedConferencePeerRequest)
            {
                ExecuteResult = result =>
                {
                    foreach (var connection in result.ToMute.OfType<CloudDialToneConnection>())
                    {
                        if (connection.Underlying is ICdtExtensionAppearanceModel leg)
                        {
                            _logService.Info($"Calling GatewayService.MuteChannel C9RefNum={leg.C9RefNum}, mute");
                            
                            OnConnectionAndChildren(connection, (conn, la) =>
                            {
                                _gatewayService.MuteChannel(conn.Id, true);
                            }); 
                        }
                    }

                    foreach (var connection in result.ToUnmute.OfType<CloudDialToneConnection>())
                    {
                        if (connection.Underlying is ICdtExtensionAppearanceModel leg)
                        {
                            _logService.Info($"Calling GatewayService.MuteChannel C9RefNum={leg.C9RefNum}, unmute");
                            
                            OnConnectionAndChildren(connection, (conn, la) =>
                            {
                                _gatewayService.MuteChannel(conn.Id, false);
                            });
                        }
                    }
                }
            });
        }
        else
        {
            _logService.Warn($"Mute conference failed socketId:{msg.FromSocketId}, mute:{msg.Msg}");
        }
    }
    
    private void ButtonStoreOnOnReleaseCall(IConnectionResult result, bool globalrelease, bool isShutDown)
    {
        // The UI click mode goes back to Normal before any connection is processed, whatever the
        // result holds.
        _uiClickModeService.ChangeMode(UIClickMode.Normal);
        
        // Call-history dial-out requests are not disconnected; they only stop the request of the
        // speed dial that started them. The disconnect loop below excludes this mode.
        foreach (var requestToRelease in result
                     .ToRelease
                     .OfType<CloudDialToneConnection>()
                     .Where(c => c.InvokeMode == CloudDialToneInvokeMode.ProcessCallHistoryCdtRequestDialout))
        {
            if (requestToRelease.Underlying is CdtExtensionAppearanceRequest request && request.SpeedDialInvokedFrom != null)
            {
                request.SpeedDialInvokedFrom.StopRequest();
            }
        }

        // Boxed-on children of group connections are disconnected when local. Otherwise they are
        // force-muted and moved to the shout-down default device by the leg's C9RefNum rather than
        // disconnected.
        foreach (var c in result.ToRelease.OfType<IGroupConnection>())
        {
            foreach (var groupChild in c.Children.OfType<CloudDialToneBoxOnConnection>())
            {
                if (groupChild.InvokeMode == CloudDialToneBoxedOnInvokeMode.Local)
                {
                    _gatewayService.DisconnectFromChannel(groupChild.Id, true);
                }
                else
                {
                    var cdt = (ICdtExtensionAppearanceModel) groupChild.Underlying;
                    ToggleMuteForce(cdt, true);
                    _gatewayService.SwitchDevice(cdt.C9RefNum, AudioDeviceManager.ShoutDownDefaultDevice);
                }
            }
        }
        
        foreach (var connection in result.ToRelease.OfType<CloudDialToneConnection>().Where(c => c.InvokeMode != CloudDialToneInvokeMode.ProcessCallHistoryCdtRequestDialout))
        {
            OnConnectionAndChildren(connection, (conn, la) =>
            {
                // Child channels are disconnected too, except for a Local connection during
                // shutdown. Example: Local with isShutDown true gives false; any other mode, or no
                // shutdown, gives true.
                var disconnectChildChannel = !(connection.InvokeMode == CloudDialToneInvokeMode.Local && isShutDown);
                // Each leg is force-unmuted before its channel is disconnected.
                ToggleMuteForce(la, false);

                _gatewayService.DisconnectFromChannel(conn.Id, disconnectChildChannel);
            });

            // An SFU connection with a conference id and at least one child also has its
            // conference deleted through the REST service, using the cmd, action and conferenceId
            // keys.
            if (connection.IsSfu && connection.ConferenceId != null && connection.Children.Any())
            {
                var dict = new Dictionary<string, string>()
                {
                    { "cmd", "conference" },
                    { "action", "sfu" },
                    { "conferenceId", connection.ConferenceId ?? "" }
                };
                _restCallService.DeleteAsync(dict);
            }
        }

        // A hold is sent as a dial with an empty number and the hold type. It keeps each leg's
        // privacy, device and current mute state.
        foreach (var connectionToHold in result.ToHold.OfType<CloudDialToneConnection>())
        {
            // Only connections whose underlying item is an appearance model are held, and
            // OnConnectionAndChildren applies the hold dial to the connection and its children.
            if (connectionToHold.Underlying is ICdtExtensionAppearanceModel leg)
            {
                _logService.Info($"Calling GatewayService.CdtHold C9RefNum={leg.C9RefNum}");

                OnConnectionAndChildren(connectionToHold, (conn, la) =>
                {
                    _gatewayService.CloudDialToneDial(conn.Id, string.Empty, true, la.Privacy, HoldTypeEnum.Hold, conn.Device, la.IsMuted);
                });
            }
        }

        // Top-level boxed-on connections are disconnected when local. Otherwise they are
        // force-muted and switched, by connection Id, to the incoming call device, unlike group
        // children, which go to the shout-down default device.
        foreach (var cdtGroupConnection in result.ToRelease.OfType<CloudDialToneBoxOnConnection>())
        {
            if (cdtGroupConnection.InvokeMode == CloudDialToneBoxedOnInvokeMode.Local)
            {
                _gatewayService.DisconnectFromChannel(cdtGroupConnection.Id, true);
            }
            else
            {
                var cdt = (ICdtExtensionAppearanceModel) cdtGroupConnection.Underlying;
                ToggleMuteForce(cdt, true);
                _gatewayService.SwitchDevice(cdtGroupConnection.Id, AudioDeviceManager.IncomingCallDevice);
            }
        }
    }
}
