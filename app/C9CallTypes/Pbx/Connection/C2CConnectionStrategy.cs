/*
 * Turns a C2CConnectionRequest into a C2CConnectionResult that lists what to connect, hold or
 * release. It edits the connection store directly and leaves acting on the result to the caller.
 * First it picks an audio device, and it fails only when Connect finds no device. Next it removes
 * the call's own existing PbxConnection and branches on the invoke mode. Connect first clears
 * other active connections on the same device. Transfer and Conference attach a conference
 * dial-pad action, and any other result that has something to connect gets a remote one.
 */
using System.Linq;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.Pbx.Connection
{
    public class C2CConnectionStrategy : ConnectionStrategyBase<C2CConnectionRequest, C2CConnectionResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;

        public C2CConnectionStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager)
            : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.C2C;

        public override C2CConnectionResult Execute(C2CConnectionRequest request)
        {
            var invokeResult = new C2CConnectionResult();

            // The request's device is used only when it is set and the handset is not temporarily
            // disabled. Otherwise the manager picks a device for Pbx calls, so a null TargetDevice
            // leads to GetTargetDevice(CallType.Pbx).
            var deviceType = !request.TargetDevice.HasValue || _audioDeviceManager.TempDisableHandset
                ? _audioDeviceManager.GetTargetDevice(CallType.Pbx) : request.TargetDevice.Value;

            // Only Connect stops on a missing device; every other mode carries on with None.
            if (deviceType == AudioDeviceTarget.None && request.InvokeMode == PbxInvokeMode.Connect)
            {
                invokeResult.Outcome = ConnectionResultOutcome.MissingAudioDevice;
                return invokeResult;
            }

            // Removes only a PbxConnection for this call, so each branch builds a fresh one; a
            // match of any other type stays. This value also gates the Autoanswer branch below.
            var activeConnection = _connectionStore.Match(request.Source.C9RefNum) as PbxConnection;
            if (activeConnection != null)
            {
                _connectionStore.RemoveConnection(activeConnection);
            }

            if (request.InvokeMode == PbxInvokeMode.Connect)
            {
                // Only active connections on the chosen device are swept. The ToList copy means
                // removals inside the loop do not change the list being walked.
                var activeConnections = _connectionStore.GetAllConnections()
                    .Where(c => c.IsActive && c.Device == deviceType).ToList();
                foreach (var conn in activeConnections)
                {
                    if (conn is PbxConnection activePbxConnection)
                    {
                        // PBX connections in Connect or Autoanswer are dropped without being
                        // released, while Transfer and Conference connections stay on the device.
                        if (activePbxConnection.InvokeMode == PbxInvokeMode.Connect ||
                            activePbxConnection.InvokeMode == PbxInvokeMode.Autoanswer)
                        {
                            _connectionStore.RemoveConnection(conn);
                        }
                    }
                    else if (conn is ICloudDialToneBoxOnConnection boxConnection)
                    {
                        // Cloud dial-tone box connections stay in the store and are only queued
                        // for release, wrapped by AsReleaseBoxOnConnection.
                        invokeResult.ToRelease.Add(boxConnection.AsReleaseBoxOnConnection(boxConnection.Underlying, boxConnection.Device));
                    }
                    else
                    {
                        // Any other connection type is both removed from the store and queued for
                        // release.
                        _connectionStore.RemoveConnection(conn);
                        invokeResult.ToRelease.Add(conn);
                    }
                }

                invokeResult.KeepMute = true;
                invokeResult.ToConnect = _connectionStore.CreatePbxConnection(deviceType, request.Source, request.InvokeMode);
            }
            else if (request.InvokeMode == PbxInvokeMode.Remain)
            {
                // Remain creates no connection, so no dial-pad action is added below. The call's
                // old PbxConnection has already been removed by this point.
                invokeResult.RefreshCallWell = true;
            }
            else if (request.InvokeMode == PbxInvokeMode.AddToHold)
            {
                // The new connection goes to ToHold, not ToConnect, so the remote dial-pad
                // fallback below does not apply.
                invokeResult.ToHold.Add(_connectionStore.CreatePbxConnection(deviceType, request.Source, request.InvokeMode));
            }
            else if (request.InvokeMode == PbxInvokeMode.Transfer || request.InvokeMode == PbxInvokeMode.Conference)
            {
                invokeResult.ToConnect = _connectionStore.CreatePbxConnection(deviceType, request.Source, request.InvokeMode);
                // The extension is fixed to the call's own, and the active-calls list is shown
                // only for Conference.
                invokeResult.DialPadResult = new DialToneDialPadActionResult { 
                    ActionMode = DialPadActionMode.Conference,
                    TargetDevice = deviceType,
                    Extension = request.Source.Extension,
                    ShowActiveCalls = request.InvokeMode == PbxInvokeMode.Conference,
                    DisableChangingExtension = true,
                    FromC9Device = request.FromCloudHub
                };
            }
            else if (request.InvokeMode == PbxInvokeMode.Autoanswer && activeConnection != null && request.Source.CallState != CallUiStates.Connecting) // Adding !IsDialing check in case of when autoanswer and conf is enter at the same time. The autoanswer should not auto answer when it is dialing. 
            {
                // Autoanswer connects only when the call already had a PbxConnection and is not
                // Connecting. Otherwise the result has nothing to connect but still reports
                // Success.
                invokeResult.ToConnect = _connectionStore.CreatePbxConnection(deviceType, request.Source, request.InvokeMode);
            }

            // Gives Connect and Autoanswer results a remote dial-pad action; Transfer and
            // Conference already have one.
            if (invokeResult.ToConnect != null && invokeResult.DialPadResult == null)
            {
                invokeResult.DialPadResult = new DialToneDialPadActionResult()
                {
                    ActionMode = DialPadActionMode.Remote,
                    TargetDevice = deviceType
                };
            }

            // Every path past the device check reports Success, even when nothing was created.
            invokeResult.Outcome = ConnectionResultOutcome.Success;

            return invokeResult;
        }
    }
}
