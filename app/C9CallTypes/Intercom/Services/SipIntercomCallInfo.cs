/*
 * Describes one outgoing SIP dynamic intercom call to a far-end user, keeping a copy of that
 * user's available rooms and the room currently targeted. Each new target gets a fresh id that
 * serves as both C9RefNum and RequestId, and RollOver moves through the rooms in list order until
 * none remain.
 */
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using C9CallTypes.Intercom.Contracts;
using DrameNix.Common.DialPadState;
using Google.Protobuf;
using Prism.Mvvm;
using Newtonsoft.Json;

namespace C9CallTypes.Intercom.Services
{
    public class SipIntercomCallInfo : BindableBase, ISipIntercomCallInfo
    {
        public const string IdPrefix = "SIPDICM_";

        private readonly IList<ISipIntercomRoom> _availableRooms;

        private AudioDeviceTarget _deviceTarget;

        public IDynamicIntercomUser Farend { get; }

        public SipIntercomCallInfo(IDynamicIntercomUser farend, IEnumerable<ISipIntercomRoom> availableRooms, ISipDynamicIntercomSpeedDialModel speedDial)
        {
            Farend = farend;
            // The label is the speed dial's label, then the far end's full name, then an empty
            // string.
            ButtonLabel = speedDial?.ButtonLabel ?? Farend.FullName ?? "";
            // ToList copies the rooms, so later changes to the sequence that was passed in do not
            // affect rollover.
            _availableRooms = availableRooms.ToList();
            GenerateId();

            TargetSipIntercomRoom = _availableRooms.FirstOrDefault();
            TargetSpeedDial = speedDial;
        }

        public ISipIntercomRoom TargetSipIntercomRoom { get; set; }
        public object TargetSpeedDial { get; }
        public string C9RefNum { get; private set; }
        public string RequestId { get; private set; }

        public AudioDeviceTarget DeviceTarget
        {
            get => _deviceTarget;
            set => SetProperty(ref _deviceTarget, value);
        }

        public CallType CallType => CallType.Intercom;

        public string ButtonLabel { get; set; }

        public string ButtonContentString { get; set; }

        public bool GetIsReadyForCallWell()
        {
            return false;
        }

        public bool RollOver()
        {
            // With three rooms, a target at index 1 gives 2 and moves on, while index 2 gives 3,
            // which is not below 3, so it returns false. A target not found gives IndexOf -1, so
            // the search restarts at the first room.
            var nextIndex = _availableRooms.IndexOf(TargetSipIntercomRoom) + 1;
            if (nextIndex < _availableRooms.Count)
            {
                TargetSipIntercomRoom = _availableRooms[nextIndex];
                GenerateId();
                return true;
            }

            return false;
        }

        private void GenerateId()
        {
            // Format N gives 32 hex digits without hyphens, appended to the SIPDICM_ prefix.
            RequestId = C9RefNum = $"{IdPrefix}{Guid.NewGuid():N}";
        }
    }
}
