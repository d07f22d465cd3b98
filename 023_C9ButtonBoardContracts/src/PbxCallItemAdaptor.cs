/*
 * Wraps an existing IPbxCallItem so that its instance id, privacy and priority flags can differ
 * from the wrapped call. Every other member reads straight through to the wrapped call. It reports
 * no extended SIP instances. Equality and hashing follow the wrapped item, so an adaptor matches
 * other items over the same underlying call.
 */
using System.Collections.Generic;
using System.Linq;

namespace C9ButtonBoard.Contracts
{
    using DalbeDex.Common.Models;
    using System;
    using System.IO;
    using DrameNix.Common.Pbx.Models;

    public class PbxCallItemAdaptor : IPbxCallItem
    {

        public PbxCallItemAdaptor(
            IPbxCallItem callItem,
            int instanceId,
            bool isPrivacyOn,
            bool isPriorityOn)
        {
            // A null call item is rejected with InvalidDataException, since every forwarding
            // member dereferences Underlying.
            if (callItem is null)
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

        public IPbxCallItem Underlying {
            get;
        }

        public string ActiveInstance => Underlying.ActiveInstance;

        public bool IsEnded => Underlying.IsEnded;

        /// <summary>
        /// Always empty, so a speed-dial print item built from an adaptor gets empty instance-id
        /// text.
        /// </summary>
        public IEnumerable<ExtendedSipInstance> ExtendedSipInstances => Enumerable.Empty<ExtendedSipInstance>();

        public bool IsPrivacyOn {
            get; set;
        }

        public bool IsPriorityOn {
            get; set;
        }

        public int InstanceId { get; }

        public bool IsFarendConference => Underlying.IsFarendConference;

        /// <summary>
        /// These setters discard the value; reads come from the wrapped item.
        /// </summary>
        public ContactInfo TargetSpeedDial { get => Underlying.TargetSpeedDial; set { } }

        public bool TargetSpeedDialUnlinked { get => Underlying.TargetSpeedDialUnlinked; set { } }

        public bool IsConference => Underlying.IsConference;

        public bool IsActiveOnUi => Underlying.IsActiveOnUi;

        public bool Is3WayConference => Underlying.Is3WayConference;

        public bool IsHoldRecall => Underlying.IsHoldRecall;

        public override bool Equals(object obj)
        {
            // Compares underlying items, so two adaptors over the same call are equal even with
            // different instance ids or flags.
            if (!(obj is IPbxCallItem callItem))
            {
                return false;
            }
            return Underlying.Equals(callItem.Underlying);
        }

        /// <summary>
        /// Hashes the wrapped item, keeping hash codes in step with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Underlying.GetHashCode();
        }

        public MineTra.Contracts.AudioDeviceTarget DeviceTarget => Underlying.DeviceTarget;

        public int CallFailedStatus => Underlying.CallFailedStatus;
    }
}
