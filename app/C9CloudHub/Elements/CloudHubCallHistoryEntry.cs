/*
 * Wraps a call history entry so it can be shown as a CloudHub dial pad item. The constructor
 * copies the direction, label, call type and a formatted start time from the wrapped entry. It
 * then picks a display label by call type. Equality and hashing go through the wrapped entry, so
 * two wrappers of equal entries count as the same item. Most dial pad members return fixed values,
 * such as null, false or an empty string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using C9CallTypes.Hoot.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.DialPadState;
using Prism.Commands;

namespace C9CloudHub.Elements
{
    public class CloudHubCallHistoryEntry : ICloudHubCallHistoryEntry
    {
        public ICallHistoryEntry originalEntry { get; set; }
        public bool IsOutgoing { get; set; }
        public bool AllowFloat { get; set; }
        public bool AllowRemoteActiveFloat { get; set; }
        public string ButtonLabel { get; set; }
        public bool IsLatching { get; set; }
        public ICommand ToggleIsLatchingCommand { get; set; }
        public AudioDeviceTarget AudioDeviceType { get; set; }
        public string CloudHubDisplayLabel { get; }
        public ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService) => null;

        public string GetWaveFileKeyPostFix() { return "";  }
        public string ButtonContentString { get; set; }
        public SocketObject LastReceivedSo { get; set; }
        public string DialTime { get; set; }

        /// <summary>
        /// Falls back to the wrapper's own hash only when there is no wrapped entry.
        /// </summary>
        public override int GetHashCode()
        {
            return originalEntry?.GetHashCode() ?? base.GetHashCode();
        }

        /// <summary>
        /// Returns false whenever this wrapper has no wrapped entry or the other object is not a
        /// CloudHubCallHistoryEntry; otherwise the wrapped entries decide.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (originalEntry != null && obj != null && obj is CloudHubCallHistoryEntry otherHistoryEntry)
            {
                return originalEntry.Equals(otherHistoryEntry.originalEntry);
            }

            return false;
        }

        public CloudHubCallHistoryEntry(ICallHistoryEntry originalEntry)
        {
            this.originalEntry = originalEntry;
            IsOutgoing = originalEntry.IsOutgoing;
            ButtonLabel = originalEntry.ButtonLabel;
            // Month/day/four-digit year with a 12-hour clock and AM/PM; the invariant culture
            // keeps this text the same whatever the machine's locale.
            ButtonContentString = originalEntry.StartTime.ToString("MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
            CallType = originalEntry.CallType;
            // Gives bindings a command that exists but does nothing.
            ToggleIsLatchingCommand = new DelegateCommand(() => { });

            // For PBX calls the button label is shown unless it is exactly "Private" or
            // "Conference", in which case the preferred number is shown instead.
            if (CallType == CallType.Pbx)
            {
                bool isPrivate = 
                    !string.Equals(originalEntry.ButtonLabel, "Private") &&
                    !string.Equals(originalEntry.ButtonLabel, "Conference");
                CloudHubDisplayLabel = isPrivate ? originalEntry.ButtonLabel : originalEntry.PreferredNumber;
            } 
            else if (CallType == CallType.Intercom 
                     && originalEntry.IsDynamicIntercom)
            {
                // For dynamic intercoms the count of ad hoc users picks the label: one user shows
                // DisplayCallers, two or more show "Group Call", and none falls back to
                // DisplayLabel.
                List<string> uniqueCallers = originalEntry.AdhocIcmUsers.ToList();
                if (uniqueCallers.Count == 1)
                {
                    CloudHubDisplayLabel = originalEntry.DisplayCallers;
                } 
                else if (uniqueCallers.Count > 1)
                { 
                    CloudHubDisplayLabel = "Group Call";
                } 
                else
                {
                    CloudHubDisplayLabel = originalEntry.DisplayLabel;
                }
            }
            else
            {
                CloudHubDisplayLabel = originalEntry.DisplayLabel;
            }
        }

        #region IDialPadItem

        public event PropertyChangedEventHandler PropertyChanged;
        public bool Notified { get; set; }
        public void Dispose()
        {
        }

        public string C9RefNum => null;

        /// <summary>
        /// Getter-only and never assigned here, so it stays 0.
        /// </summary>
        public int SortPriority { get; }

        public string ResultHeader => null;

        public bool IsSelectable => false;

        /// <summary>
        /// Set once in the constructor from the wrapped entry and read there to choose the display
        /// label.
        /// </summary>
        public CallType CallType { get; }

        public LeftRightSearchActions CurrentLRSearchAction { get; set; }

        public bool CanSearchResultToggle => false;

        public ICommand InvokeCommand => null;

        /// <summary>
        /// Never assigned here, so it stays null.
        /// </summary>
        public Action<object> InvokeAction { get; }
        public ICommand ReleaseCommand => null;

        public bool IsPending => false;

        #endregion
    }
}
