/*
 * Wraps an existing PBX call item so that it carries its own instance id and its own privacy and
 * priority flags, while other reads pass through to the wrapped item. SIP instances are always
 * reported as empty, the speed-dial setters discard their values, and equality and hashing follow
 * the wrapped item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Contracts.Contacts;

namespace C9ButtonBoard
{
    public class PbxCallItemAdaptor : IPbxCallItem
    {
        public PbxCallItemAdaptor(IPbxCallItem callItem, int instanceId, bool isPrivacyOn, bool isPriorityOn)
        {
            // A null item throws InvalidDataException here rather than failing later at the first
            // forwarded read.
            if (callItem == null)
            {
                throw new InvalidDataException("callItem can not be null");
            }
            Underlying = callItem;
            InstanceId = instanceId;
            IsPrivacyOn = isPrivacyOn;
            IsPriorityOn = isPriorityOn;
        }

        public long ContactId => Underlying.ContactId;
        public string FarEndContactName => Underlying.FarEndContactName;
        public string ConnectedNumber => Underlying.ConnectedNumber;
        public bool AllowFloat => Underlying.AllowFloat;
        public CallUiStates CallState => Underlying.CallState;
        public bool IsMuted => Underlying.IsMuted;
        public string Extension => Underlying.Extension;
        public string DisplayExtension => Underlying.DisplayExtension;
        public IPbxCallItem Underlying { get; }
        public string ActiveInstance => Underlying.ActiveInstance;
        public bool IsEnded => Underlying.IsEnded;
        public IEnumerable<IExtendedSipInstance> ExtendedSipInstances => Enumerable.Empty<ExtendedSipInstance>();
        public bool IsPrivacyOn { get; set; }
        public bool IsPriorityOn { get; set; }
        public int InstanceId { get; }
        public bool IsFarendConference => Underlying.IsFarendConference;

        public IContactInfo TargetSpeedDial
        {
            get { return Underlying.TargetSpeedDial; }
            // Assignments are ignored; the getter always returns the wrapped item's value.
            set { return; }
        }

        public bool TargetSpeedDialUnlinked
        {
            get { return Underlying.TargetSpeedDialUnlinked; }
            set { return; }
        }

        public bool IsConference => Underlying.IsConference;

        public bool IsActiveOnUi => Underlying.IsActiveOnUi;
        public bool Is3WayConference => Underlying.Is3WayConference;

        public override bool Equals(object obj)
        {
            if (!(obj is IPbxCallItem other))
            {
                return false;
            }

            // Compares the wrapped items, so two adaptors around the same call are equal, and an
            // adaptor equals any call item whose Underlying matches its own.
            return Underlying.Equals(other.Underlying);
        }

        public override int GetHashCode()
        {
            // Matches Equals by hashing the wrapped item.
            return Underlying.GetHashCode();
        }

        /// <summary>
        /// Requires the wrapped item to also implement IDeviceTarget, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public AudioDeviceTarget DeviceTarget => ((IDeviceTarget)Underlying).DeviceTarget;
        public int CallFailedStatus => Underlying.CallFailedStatus;
        public bool IsHoldRecall => Underlying.IsHoldRecall;
    }
}
