/*
 * Builds and tears down the per-session set of cloud dial tone extensions and speed dials, and
 * turns button presses and connection results into gateway calls. OnLogin lazily resolves the call
 * history service, button store and wave file expiration manager from the container and subscribes
 * to their events. It then builds one extension model per user extension and one speed dial per
 * contact, and registers both with the hub and button board services. OnLogoff disposes the
 * extensions, clears both collections and unsubscribes the same two events. Release and hold
 * results from the button store, real-time divert notifications and speed dial presses are all
 * routed to the gateway through this class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using MineTra.Contracts;
using DalbeDex.Common.Models;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Mvvm;
using Prism.Unity;
using Unity;
using DrariRia;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Controls.Popovers;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using QuabeVia.Components.DialBoard;
using DrameNix.Contracts;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using C9StateMachine;
using System.Security.Authentication;
using DrameNix.Common.CallWell;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;

namespace QuabeVia.Components.Cdt
{
    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        /// <summary>
        /// Runs in a fixed order: hub speed dial requests are stopped, then grouped box-ons are
        /// handled, then ordinary connections are disconnected, then held connections are
        /// re-dialed, and finally standalone box-ons are handled.
        /// </summary>
        private void ButtonStoreOnOnReleaseCall(IConnectionResult result, bool globalrelease, bool isShutDown)
        {
            // Clicks are switched to Disabled before any channel is touched. Nothing in this
            // method switches them back.
            _uiClickModeService.ChangeMode(UIClickMode.Disabled);
            // Hub-invoked connections only stop the speed dial request that started them. The
            // null-conditional chain skips any connection whose Underlying is not a
            // CdtExtensionAppearanceRequest or that has no originating speed dial. These
            // connections are left out of the disconnect loop below by its != Hub filter.
            foreach (var connection in result.ToRelease.OfType<CloudDialToneConnection>().Where(c => c.InvokeMode == CloudDialToneInvokeMode.Hub))
            {
                var appearance = connection.Underlying as CdtExtensionAppearanceRequest;
                appearance?.SpeedDialInvokedFrom?.StopRequest();
            }

            // Box-ons nested inside a group are handled here. Hub ones are disconnected from their
            // channel. The others are not disconnected: they are force-muted and moved to the
            // shout-down default device, addressed by the appearance's C9RefNum.
            foreach (var group in result.ToRelease.OfType<GroupConnection>())
            {
                foreach (var boxOn in group.Children.OfType<CloudDialToneBoxOnConnection>())
                {
                    if (boxOn.InvokeMode == CloudDialToneBoxedOnInvokeMode.Hub)
                    {
                        _gatewayService.DisconnectFromChannel(boxOn.Id);
                        continue;
                    }
                    // This is a hard cast, so a non-hub box-on whose Underlying is not an
                    // ICdtExtensionAppearanceModel throws InvalidCastException and the remaining
                    // loops do not run.
                    var appearance = (ICdtExtensionAppearanceModel) boxOn.Underlying;
                    ToggleMuteForce(appearance, true);
                    _gatewayService.SwitchDevice(appearance.C9RefNum, AudioDeviceManager.ShoutDownDefaultDevice);
                }
            }

            foreach (var connection in result.ToRelease.OfType<CloudDialToneConnection>()
                         .Where(c => c.InvokeMode != CloudDialToneInvokeMode.Hub))
            {
                OnConnectionAndChildren(connection, (conn, la) =>
                {
                    // The gateway may invalidate the underlying object only for a Regular-mode
                    // connection during shutdown. For example, Regular with isShutDown true gives
                    // doNotInvalidateUnderlying false, while Line mode with isShutDown true still
                    // gives true.
                    var isShutdown = connection.InvokeMode == CloudDialToneInvokeMode.Regular && isShutDown;
                    _gatewayService.DisconnectFromChannel(conn.Id, doNotInvalidateUnderlying: !isShutdown);
                });

                // An SFU conference that has children also gets a REST delete with cmd=conference,
                // action=sfu and its id. The call is not awaited, so its outcome is not observed
                // here. The ?? "" never applies because ConferenceId was already checked for null.
                if (connection.IsSfu && connection.ConferenceId != null && connection.Children.Any())
                {
                    var values = new Dictionary<string, string>
                    {
                        { "cmd", "conference" },
                        { "action", "sfu" },
                        { "conferenceId", connection.ConferenceId ?? "" }
                    };
                    _restCallService.DeleteAsync(values);
                }
            }

            // A hold is done by re-dialing with an empty number and HoldTypeEnum.None, keeping the
            // appearance's privacy and mute state and the connection's device. Connections whose
            // Underlying is not an ICdtExtensionAppearanceModel are skipped.
            foreach (var connection in result.ToHold.OfType<CloudDialToneConnection>())
            {
                var cappearance = connection.Underlying as ICdtExtensionAppearanceModel;
                if (cappearance == null) continue;
                _logService.Info($"Calling GatewayService.CdtHold C9RefNum={cappearance.C9RefNum}");
                OnConnectionAndChildren(connection, (conn, la) =>
                {
                    _gatewayService.CloudDialToneDial(conn.Id, string.Empty, true,
                        la.Privacy, HoldTypeEnum.None, conn.Device, la.IsMuted);
                });
            }

            // Standalone box-ons are treated like the grouped case, with two differences: the
            // device switch uses the connection Id rather than the appearance C9RefNum, and the
            // target is IncomingCallDevice rather than the shout-down device.
            foreach (var boxOns in result.ToRelease.OfType<CloudDialToneBoxOnConnection>())
            {
                if (boxOns.InvokeMode == CloudDialToneBoxedOnInvokeMode.Hub)
                {
                    _gatewayService.DisconnectFromChannel(boxOns.Id);
                    continue;
                }
                var speedDial = (ICdtExtensionAppearanceModel)boxOns.Underlying;
                ToggleMuteForce(speedDial, true);
                _gatewayService.SwitchDevice(boxOns.Id,AudioDeviceManager.IncomingCallDevice);
            }
        }

        public ObservableCollection<ICdtSpeedDialViewModel> SpeedDials { get; }
        public IList<ICdtExtensionViewModel> Extensions { get; }
        /// <summary>
        /// New Lazy wrappers are created on every login. The two event subscriptions force the
        /// button store and the wave file manager to resolve at once. The call history service
        /// resolves only when the first extension model is built.
        /// </summary>
        public void OnLogin()
        {
            _callHistoryService = new Lazy<ICallHistoryService>(() =>   _containerProvider.GetContainer().Resolve<ICallHistoryService>());
            _buttonStore = new Lazy<IButtonStore>(() => _containerProvider.GetContainer().Resolve<IButtonStore>());
            _waveFileExpirationManager = new Lazy<IWaveFileExpirationManager>(() => _containerProvider.GetContainer().Resolve<IWaveFileExpirationManager>());
            _buttonStore.Value.OnReleaseCall += ButtonStoreOnOnReleaseCall;
            _waveFileExpirationManager.Value.WaveFileExpired += RotateAudioRecordingFileByDevice;

            // This value is read once per login, so a later change in the user info cache is not
            // picked up until the next login.
            UseUnsupervisedConference = _userInfoCacheService.Value.IsCdtUnsupervisedConference;

            // If there are no user extensions, Extensions stays empty and every speed dial built
            // below falls back to its default selected extension through Validate.
            if (ExtensionService?.Extensions?.UserExtensions != null)
            {
                foreach (var userExtension in ExtensionService.Extensions.UserExtensions)
                {
                    var extensionViewModel = new CdtExtensionModel(_logService, _userPreferenceCacheService, _dispatcherProvider, 
                        _taskFactory, _applicationSettingsCacheService, _gatewayService, AudioDeviceManager, _buttonStore.Value, _soundPlayer,
                        this, _notificationService, _paginationFloatManager, _cloudHubService, _protobufService, _callHistoryService.Value, _warningToneService,
                        RecordingOnDemandService, _uiClickModeService, _unsupervisedConferenceManager, userExtension, _buttonBoardService, _remoteControllerManager.Value,
                        _cdtRemoteStatusUploader);
                    Extensions.Add(extensionViewModel);
                    _logService.Log(LogLevel.Info, $"UserExtension - Id: {userExtension.Id}, No: {userExtension.ExtensionNumber}, RecordingOption: {userExtension.RecordingOption}");
                }
            }
            // OutboundExtensions is a deferred query over the live Extensions list. It is
            // re-evaluated on each enumeration, so it sees later IsOutboundChannel changes and
            // becomes empty once logoff clears the list.
            OutboundExtensions = Extensions.Where(x => x.IsOutboundChannel);

            // Speed dials are built after the extensions because Validate checks each contact's
            // default outbound extension against the Extensions list.
            foreach (var contactInfo in ContactsRepository.Contacts)
            {
                var model = new CdtSpeedDialModel(_logService, _gatewayService, _buttonStore.Value, this, _paginationFloatManager, contactInfo, _cloudHubService, 
                    _userPreferenceCacheService, RecordingOnDemandService, _uiClickModeService, _buttonBoardService);

                Validate(model, Extensions);

                SpeedDials.Add(model);
            }

            _dialPlanService.Setup();

            // The hub receives the union of all speed dials and every appearance of every
            // extension as a single set of dial pad items.
            _cloudHubService.SetupButtons(SpeedDials.OfType<IDialPadItem>().Union(Extensions.SelectMany(e => e.Appearances)));

            //create largefont speeddial cache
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
        /// If no extension number equals the contact's DefaultOutboundExtension, the speed dial's
        /// selection is reset. For example, a default of "2001" with extensions "1001" and "1002"
        /// triggers the reset, and so does an empty Extensions list.
        /// </summary>
        private void Validate(CdtSpeedDialModel speedDial, IList<ICdtExtensionViewModel> extensions)
        {
            if(Extensions.All(x => x.ExtensionNumber != speedDial.Contact.DefaultOutboundExtension))
                speedDial.SetDefaultSelectedExtension();
        }

        /// <summary>
        /// Extensions are disposed before the list is cleared, and each handler is unsubscribed
        /// before its field is nulled. This requires a prior OnLogin; without one, _buttonStore is
        /// null and this method throws. After logoff, ButtonStore and AddSpeedDial throw until the
        /// next OnLogin.
        /// </summary>
        public void OnLogoff()
        {
            foreach (var userExtension in Extensions)
            {
                userExtension.Dispose();
            }

            SpeedDials.Clear();
            Extensions.Clear();
            // Resetting the registration counter and flag lets the next login start registration
            // from zero.
            _registerCount = 0;
            IsRegistered = false;
            _buttonStore.Value.OnReleaseCall -= ButtonStoreOnOnReleaseCall;
            _buttonStore = null;
            _waveFileExpirationManager.Value.WaveFileExpired -= RotateAudioRecordingFileByDevice;
            _waveFileExpirationManager = null;
        }

        public IButtonStore ButtonStore => _buttonStore.Value;

        /// <summary>
        /// Among registered outbound extensions, the primary one wins; otherwise the first
        /// registered one is returned, or null if none is registered. For example, with registered
        /// A (not primary) and B (primary), B is returned.
        /// </summary>
        public ICdtExtensionViewModel GetDefaultOutboundRegisteredExtension()
        {
            var list = OutboundExtensions.Where(x => x.IsRegistered).ToList();
            return list.FirstOrDefault(e => e.IsPrimary) ?? list.FirstOrDefault();
        }

        public ICdtExtensionViewModel GetExtensionByNumber(string number)
        {
            // The comparison is ordinal and case-sensitive. The method returns null when no
            // extension matches.
            return Extensions.FirstOrDefault(e => string.Equals(e.ExtensionNumber, number));
        }

        /// <summary>
        /// The line appearance is unlinked and the button board caches are removed and refreshed
        /// before the model leaves SpeedDials. An unknown key does nothing.
        /// </summary>
        public void RemoveSpeedDial(string c9RefNum)
        {
            var speedDialToRemove = SpeedDials.FirstOrDefault(b => b.Contact.Key.Equals(c9RefNum));
            if (speedDialToRemove != null)
            {
                speedDialToRemove.LineAppearanceModel?.UnLink();
                _buttonBoardService.RemoveCdtSpeedDialCaches(new List<IDialPadItem>{speedDialToRemove});
                _buttonBoardService.RefreshSetting();
                SpeedDials.Remove(speedDialToRemove);
            }
        }

        /// <summary>
        /// Returns null when the repository has no contact for the id. Otherwise the new model is
        /// appended and gets its own large-font cache entry before the board settings are
        /// refreshed.
        /// </summary>
        public ICdtSpeedDialViewModel AddSpeedDial(long contactId)
        {
            var contact = ContactsRepository.GetContact(contactId);
            if (contact == null) return null;
            var speedDialModel = new CdtSpeedDialModel(_logService, _gatewayService, _buttonStore.Value, this, 
                _paginationFloatManager, contact, _cloudHubService, _userPreferenceCacheService, RecordingOnDemandService, _uiClickModeService, _buttonBoardService);
            SpeedDials.Add(speedDialModel);
            _buttonBoardService.CreateCdtSpeedDialCaches(new List<IDialPadItem>{speedDialModel});
            _buttonBoardService.RefreshSetting();
            return speedDialModel;
        }

        /// <summary>
        /// Only the DivertNotification overload raises this event; the divert-list overloads call
        /// OnCdtExtDivertListUpdate instead.
        /// </summary>
        public event Action OnCdtExtDivertStatusChanged;
        /// <summary>
        /// The work is queued with BeginInvoke, so the lookup and update run later on the
        /// dispatcher thread and this method returns first. The extension is matched on both
        /// ExtensionNumber and DirectoryId across AllExtensions. A notification for an unknown
        /// extension is dropped without a log entry.
        /// </summary>
        public void OnReceiveRealTimeUpdate(DivertNotification divertNotification)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                var extension = ExtensionService.Extensions.AllExtensions.FirstOrDefault(e =>
                    e.ExtensionNumber == divertNotification.ExtensionNumber && e.DirectoryId == divertNotification.DirectoryId);
                if (extension != null)
                {
                    // Newlines are replaced with spaces so each notification stays on one log
                    // line.
                    _logService.Log(LogLevel.Info,
                        string.Format(
                            "[RTU] Updating extenstion divert feature. ExtensionNumber: {0}, DirectoryId: {1}, IsEnabled: {2}, Enabled from: {3}, Enabled to: {4}, Usage: {5}",
                            divertNotification.ExtensionNumber, divertNotification.DirectoryId,
                            divertNotification.IsEnabled,
                            divertNotification.EnabledFrom, divertNotification.EnabledTo,
                            divertNotification.Usage).Replace(Environment.NewLine, " "));
                    extension.UpdateExtensionDivertRemote(divertNotification);
                    OnCdtExtDivertStatusChanged?.Invoke();
                }
            }));
        }
        
        public void OnReceiveRealTimeUpdate(CdtExtensionDivertLists divertNotification)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The match rule is the same as in the DivertNotification overload: both number
                // and directory must match, otherwise nothing is logged or updated.
                var extension = ExtensionService.Extensions.AllExtensions.FirstOrDefault(e =>
                    e.ExtensionNumber == divertNotification.ExtensionNumber && e.DirectoryId == divertNotification.DirectoryId);
                if (extension != null)
                {
                    _logService.Log(LogLevel.Info,
                        string.Format(
                            "[RTU] Updating extenstion divert list: {0}",
                            divertNotification.DivertRemote).Replace(Environment.NewLine, " "));
                    extension.UpdateExtensionDivertListRemote(divertNotification);

                    OnCdtExtDivertListUpdate(extension);
                }
            }));
        }


        /// <summary>
        /// The message is logged before the lookup, so it appears even when neither extension is
        /// found. The source and target extensions are updated independently. If a single extension
        /// matches both, it receives both updates and two list refreshes.
        /// </summary>
        public void OnReceiveRealTimeUpdate(CdtUserExtensionDiverManagement divertNotification)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _logService.Log(LogLevel.Info,
                  string.Format(
                      "[RTU] Updating User extenstion CFU To DivertList: {0}, {1}, {2}, {3}, {4}",
                 divertNotification.UserId, divertNotification.FromDirectoryId, divertNotification.FromNumber,
                 divertNotification.ToDirectoryId, divertNotification.ToNumber).Replace(Environment.NewLine, " "));
                var extension = ExtensionService.Extensions.AllExtensions.FirstOrDefault(e =>
                    e.ExtensionNumber == divertNotification.FromNumber && e.DirectoryId == divertNotification.FromDirectoryId);

                var toExtension = ExtensionService.Extensions.AllExtensions.FirstOrDefault(e =>
                    e.ExtensionNumber == divertNotification.ToNumber && e.DirectoryId == divertNotification.ToDirectoryId);

                if (extension != null)
                {
                    extension.UpdateExtensionCFUToDivertList(divertNotification);
                    OnCdtExtDivertListUpdate(extension);
                }

                if (toExtension != null)
                {
                    toExtension.UpdateDivertExtensionListRemote(divertNotification);
                    OnCdtExtDivertListUpdate(toExtension);
                }
            }));
        }

        /// <summary>
        /// A null deviceTarget, numberType, buttonpad or recordingOnDemand means the corresponding
        /// value is taken from the model's own state.
        /// </summary>
        public void InvokeSpeedDial(ICdtSpeedDialViewModel speedDialModel, CloudDialToneInvokeMode mode,
            InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null,
            PhoneNumberType? numberType = null, ICallWellDialPadButtonPad buttonpad = null, 
            bool boxOn = false, 
            bool? recordingOnDemand = null)
        {
            // A press is ignored while the gateway is reconnecting, when the model is null, or
            // when an existing line appearance is not in the Standard click handler mode.
            if (_gatewayService.Reconnecting
                || speedDialModel == null
                || (speedDialModel.LineAppearanceModel != null 
                && !Equals(speedDialModel.LineAppearanceModel.ClickHandlerMode, ClickHandlerMode.Standard) ))
            {
                _logService.Info($"Speed dial press ignored. State={speedDialModel?.LineAppearanceModel?.State}, " +
                                $"clickHandlerMode={speedDialModel?.LineAppearanceModel?.ClickHandlerMode}, " +
                                $"no speed dial for contact={speedDialModel == null}");
                return;
            }

            if (!SetExtensionForSpeedDial(speedDialModel, buttonpad))
                return;

            // The requested number type wins; without one, the contact's preferred number is
            // dialed.
            var number = numberType != null ? speedDialModel.Contact.GetPhoneNumber(numberType.Value)
                : speedDialModel.Contact.PreferredNumber;

            // KPI entries are written only for box-on from user interaction. The source is
            // inferred from which optional arguments were supplied: buttonpad means Call Well,
            // deviceTarget means the context menu, and neither means the speed dial button.
            if (boxOn && invokeSource == InvokeSource.UserInteraction)
            {
                if (buttonpad != null) // From Call Well
                {
                    _logService.Kpi($"Box-On {speedDialModel.C9RefNum} started from Call Well Speed Dials");
                }
                else if (deviceTarget != null) // From Speed Dial context menu
                {
                    _logService.Kpi($"Box-On {speedDialModel.C9RefNum} started from Speed Dial context menu");
                }
                else // From Call Well speed dial button
                {
                    _logService.Kpi($"Box-On {speedDialModel.C9RefNum} started from Speed Dial button");
                }
            }

            if (speedDialModel.LineAppearanceModel == null)
            {
                // A second press while a request is still pending does not start a new call.
                // Instead it sends the button store a Line-mode response for the pending RequestId
                // and returns without resetting the selected extension.
                if (speedDialModel.IsRequesting && speedDialModel.AppearanceRequest != null)
                {
                    _buttonStore.Value.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtLaConnectionResponseResult>(new CdtLaConnectionResponseRequest(
                        speedDialModel.AppearanceRequest.RequestId, null, CloudDialToneInvokeMode.Line, invokeSource: invokeSource));
                    return;
                }

                speedDialModel.IsRequesting = true;

                if (_buttonStore.Value != null)
                {
                    var traderDialPadService = _buttonStore.Value.GetTraderDialPadService();

                    var buttonPad = traderDialPadService.GetCallWellDialToneDialPadItem();

                    // The parameter buttonpad and the local buttonPad are different objects. When
                    // the Call Well dial pad is open, the call goes through the extension owning
                    // that pad's preferred line appearance, and the device target becomes the
                    // pad's open position; the deviceTarget argument is ignored in that branch.
                    if (traderDialPadService.IsDialPadOpen() && buttonPad != null)
                    {
                        // The as cast yields null when no appearance matches or the match is not a
                        // CdtExtensionAppearanceModel. In that case execution falls through to the
                        // ordinary InvokeNumber below.
                        var cdtAppearanceModel= buttonPad.DialPadButtonPad.SelectedExtension.Appearances.FirstOrDefault(x => x.C9RefNum.Equals(buttonPad.DialPadButtonPad.PreferredLineAppearance)) as CdtExtensionAppearanceModel;
                        if (cdtAppearanceModel != null)
                        {
                            InvokeNumber(cdtAppearanceModel.ExtensionViewModel, number, invokeSource, buttonpad?.Privacy, recordingOnDemand ?? buttonpad?.RecordingOnDemand, traderDialPadService.OpenPosition, speedDialModel, buttonPad.DialPadButtonPad.PreferredLineAppearance, boxOn);

                            speedDialModel.SetDefaultSelectedExtension();
                            return;
                        }
                    }

                    // Otherwise the call uses the speed dial's selected extension, the caller's
                    // device target and the preferred line appearance of the buttonpad parameter.
                    InvokeNumber(speedDialModel.SelectedExtension, number, invokeSource, buttonpad?.Privacy, recordingOnDemand ?? buttonpad?.RecordingOnDemand, deviceTarget, speedDialModel, buttonpad?.PreferredLineAppearance, boxOn);
                }
            }
            else
            {
                // During transfer or conference hold, with no explicit target and a Default
                // preselection, the appearance's current audio device is reused.
                if (speedDialModel.LineAppearanceModel.State.IsITransferHold ||
                    speedDialModel.LineAppearanceModel.State.IsIConferenceHold)
                {
                    if (deviceTarget == null && AudioDeviceManager.PreSelectedDevice == AudioDeviceTarget.Default)
                    {
                        deviceTarget = speedDialModel.LineAppearanceModel.AudioDeviceType;
                    }
                }

                // A held appearance (all-hold or I-hold) that remembers its device also keeps that
                // device. An explicit deviceTarget or a non-Default preselection overrides both
                // rules.
                if (deviceTarget == null && AudioDeviceManager.PreSelectedDevice == AudioDeviceTarget.Default &&
                    speedDialModel.LineAppearanceModel.ShouldRememberDevice)
                {
                    if (speedDialModel.LineAppearanceModel.State.IsAllHold ||
                        speedDialModel.LineAppearanceModel.State.IsIHold)
                    {
                        deviceTarget = speedDialModel.LineAppearanceModel.AudioDeviceType;
                    }
                }

                // The button store decides the outcome and calls ExecuteResult. Only a ToConnect
                // that is a CloudDialToneConnection over an ICdtExtensionAppearanceModel leads to
                // gateway calls.
                _buttonStore.Value.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtActionResult>(new CdtActionRequest(speedDialModel.LineAppearanceModel,
                    mode, deviceTarget, invokeSource, true, false, recordingOnDemand ?? buttonpad?.RecordingOnDemand)
                {
                    ExecuteResult = actionResult =>
                    {
                        if (actionResult.ToConnect != null)
                        {
                            var connection = actionResult.ToConnect as CloudDialToneConnection;
                            if (connection != null)
                            {
                                if (connection.Underlying is ICdtExtensionAppearanceModel model)
                                {
                                    // A device switch moves every channel to the new device
                                    // without re-dialing. Clearing IsSwitching afterwards means
                                    // the next result on this connection is treated as a connect
                                    // rather than another switch.
                                    if (connection.IsSwitching)
                                    {
                                        _logService.Info($"Calling GatewayService.SwitchDevice Device={connection.Device}, C9RefNum={model.C9RefNum}");

                                        _cloudDialToneActivityRecordService.ToggleDeviceStop(model);

                                        OnConnectionAndChildren(connection, (conn, la) =>
                                        {
                                            _gatewayService.SwitchDevice(la.C9RefNum, conn.Device);
                                        });
                                        model.DeviceToggling = true;
                                        connection.IsSwitching = false;
                                    }
                                    else
                                    {
                                        _logService.Info($"Calling GatewayService.CdtConnect Device={actionResult.ToConnect.Device}, C9RefNum={speedDialModel.C9RefNum}");

                                        // Recording is set only when it is enabled for this button
                                        // and the result carries a value. The model flags and the
                                        // gateway channel are updated together so they agree.
                                        if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(model))
                                        {
                                            if (actionResult.RecordingOnDemand != null)
                                            {
                                                model.RecordingOnDemand = actionResult.RecordingOnDemand.Value;
                                                model.IsRecordingOn = model.RecordingOnDemand;
                                                _gatewayService.EnableRecordingForChannel(model.C9RefNum, actionResult.RecordingOnDemand.Value);
                                            }
                                        }

                                        OnConnectionAndChildren(connection, (conn, la) =>
                                        {
                                            // Privacy comes from the buttonpad parameter when
                                            // given, otherwise from the appearance. Mute is kept
                                            // only when the result asks for it and the appearance
                                            // is already muted.
                                            _gatewayService.CloudDialToneDial(conn.Id, string.Empty, true,
                                            buttonpad?.Privacy ?? la.Privacy, HoldTypeEnum.CallWellInitiated, conn.Device, actionResult.KeepMute && la.IsMuted);
                                        });
                                    }
                                }
                            }
                        }
                    }
                });
            }
            // The selected extension is reset after both the new-call and existing-appearance
            // paths. The early returns skip this, and the dial pad branch resets it itself.
            speedDialModel.SetDefaultSelectedExtension();
        }
    }
}
