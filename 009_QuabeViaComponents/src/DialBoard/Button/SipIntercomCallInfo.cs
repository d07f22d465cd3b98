/*
 * Holds a SIP intercom call target for a dial board button: the far-end user, an ordered list of
 * rooms to try, and the current request id. The constructor targets the first room and creates an
 * id. RollOver moves to the next room in list order and creates a fresh id. It returns false once
 * the last room has been reached.
 */
namespace QuabeVia.Components.DialBoard.Button;

using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DynamicIntercom;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services.UserService;

public class SipIntercomCallInfo : BindableBase, ISipIntercomCallInfo
{
    public const string IdPrefix = "SIPDICM_";
    private readonly IList<SipIntercomRoom> _availableRooms;
    private AudioDeviceTarget _deviceTarget = AudioDeviceTarget.None;

    public IDynamicIntercomUser Farend { get; }

    public SipIntercomCallInfo(IDynamicIntercomUser farend, IList<SipIntercomRoom> availableRooms, ISipDynamicIntercomSpeedDialModel speedDial)
    {
        this.Farend = farend;
        // A null speedDial is allowed here, and the label then comes from Farend, which must not
        // be null.
        this.ButtonLabel = speedDial?.ButtonLabel ?? this.Farend.FullName ?? string.Empty;
        this._availableRooms = availableRooms;
        this.GenerateId();
        // An empty room list leaves TargetSipIntercomRoom null.
        this.TargetSipIntercomRoom = this._availableRooms.FirstOrDefault();

        this.TargetSpeedDial = speedDial;
    }

    public SipIntercomRoom TargetSipIntercomRoom { get; set; }

    public object TargetSpeedDial { get; }

    public string C9RefNum { get; private set; }
    public string RequestId { get; private set; }

    public AudioDeviceTarget DeviceTarget
    {
        get => this._deviceTarget;
        set => this.SetProperty(ref this._deviceTarget, value);
    }

    public CallType CallType => CallType.SipIntercom;
    public string ButtonLabel { get; set; }
    public string ButtonContentString { get; set; }

    public bool GetIsReadyForCallWell() => false;

    public bool RollOver()
    {
        // Example: with three rooms and the second targeted, IndexOf gives 1, so the next index is
        // 2. If the current room is not in the list, IndexOf gives -1 and the rollover restarts at
        // index 0.
        var nextRoomIndex = this._availableRooms.IndexOf(this.TargetSipIntercomRoom) + 1;
        if (nextRoomIndex < this._availableRooms.Count)
        {
            this.TargetSipIntercomRoom = this._availableRooms[nextRoomIndex];
            this.GenerateId();
            return true;
        }
        return false;
    }

    private void GenerateId()
    {
        // Both ids get the same value: the prefix followed by the 32 hex digits of the N format,
        // with no dashes.
        this.RequestId = this.C9RefNum = $"{IdPrefix}{Guid.NewGuid():N}";
    }
}
