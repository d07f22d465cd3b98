/*
 * Holds display data for a barge conference on a SIP call. It extends SipCallInfo with user
 * counts, a lock state and the list of participants, each described by a BargeUser.
 */
using System.Collections.Generic;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using BargeConferenceLockedState = DrameNix.Common.Pbx.Models.BargeConferenceLockedState;

namespace C9CallTypes.Pbx.Services.PbxServices
{
    public class SipCallBargeInfo : SipCallInfo
    {
        public string DisplayText { get; set; }

        public int MaxUserCount { get; set; }

        public int CurrentUserCount { get; set; }

        public BargeConferenceLockedState LockedState { get; set; }

        public List<BargeUser> BargedUsers { get; set; }

        /// <summary>
        /// Starts with an empty participant list and no lock, so callers can add users without a
        /// null check.
        /// </summary>
        public SipCallBargeInfo()
        {
            BargedUsers = new List<BargeUser>();
            LockedState = BargeConferenceLockedState.None;
        }
    }

    public class BargeUser
    {
        public string DisplayText { get; set; }

        public string Number { get; set; }

        public string Status { get; set; }
    }
}
