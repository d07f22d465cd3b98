// Stands in for the press handling of the box-on strategy (ExecuteMultiPress and ExecuteNonMultiPress),
// which CdtBoxOnConnectionStrategy.Execute calls and no part holds. Written from its callers: the box-on
// button's requests (Toggle, MomentaryPress, MomentaryRelease, Disconnect, ResumeBoxedOn), the result it
// reads (ToConnect, IsSwitchingDevice) and CdtManager's release handling (a released box-on in Local mode
// leaves its channel, any other is muted and moved back to the incoming call device).
using C9CallTypes.CloudDialTone.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.CloudDialTone.Connection
{
    public partial class CdtBoxOnConnectionStrategy
    {
        private CdtBoxOnConnectionResult ExecuteMultiPress(CdtBoxOnConnectionRequest request, AudioDeviceTarget? targetDevice)
        {
            return ExecutePress(request, targetDevice, true);
        }

        private CdtBoxOnConnectionResult ExecuteNonMultiPress(CdtBoxOnConnectionRequest request, AudioDeviceTarget? targetDevice)
        {
            return ExecutePress(request, targetDevice, false);
        }

        /// <summary>
        /// A press connects the boxed-on line on the device (the line is unmuted there); a release,
        /// a resume or a second latching press ends the talk; Disconnect ends the box-on. With
        /// multi-press a press from another device moves the talk to that device.
        /// </summary>
        private CdtBoxOnConnectionResult ExecutePress(CdtBoxOnConnectionRequest request, AudioDeviceTarget? targetDevice, bool multiPress)
        {
            var result = new CdtBoxOnConnectionResult { Outcome = ConnectionResultOutcome.Success };
            var current = _connectionStore.Match<ICloudDialToneBoxOnConnection>(request.Source.C9RefNum);
            var device = targetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.BoxOnCloudDialTone);

            switch (request.InvokeMode)
            {
                case CloudDialToneBoxedOnInvokeMode.Disconnect:
                    if (current != null)
                    {
                        _connectionStore.RemoveConnection(current);
                    }

                    result.ToRelease.Add(new CloudDialToneBoxOnConnection(request.Source, current?.Device ?? device, CloudDialToneBoxedOnInvokeMode.Local));
                    break;
                case CloudDialToneBoxedOnInvokeMode.MomentaryRelease:
                case CloudDialToneBoxedOnInvokeMode.ResumeBoxedOn:
                    if (current != null)
                    {
                        _connectionStore.RemoveConnection(current);
                        result.ToRelease.Add(current);
                    }
                    break;
                default:
                    if (current != null && (!multiPress || current.Device == device))
                    {
                        // A latching press ends the talk; a momentary press keeps it.
                        if (request.InvokeMode == CloudDialToneBoxedOnInvokeMode.Toggle)
                        {
                            _connectionStore.RemoveConnection(current);
                            result.ToRelease.Add(current);
                        }
                        break;
                    }

                    if (current != null)
                    {
                        _connectionStore.RemoveConnection(current);
                    }

                    foreach (var activeConnection in _connectionStore.RemoveActiveConnections(device))
                    {
                        SetupHoldOrReleaseResult(_connectionStore, device, activeConnection, result, _userPreferenceCacheService.Pbx.AutoHold);
                    }

                    result.ToConnect = _connectionStore.CreateCloudDialToneBoxOnConnection(device, request.Source, CloudDialToneBoxedOnInvokeMode.Box);
                    result.IsSwitchingDevice = current != null;
                    break;
            }

            return result;
        }
    }
}
