/*
 * Barge conference details layered on SipCallInfo, including a list of barged users, each with
 * display text, number and status.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Pbx.Models
{
    public class SipCallBargeInfo : SipCallInfo
    {
        /// <summary>
        /// The list starts empty and LockedState starts at None, so neither needs a null check
        /// after construction.
        /// </summary>
        public SipCallBargeInfo()
        {
            BargedUsers = new List<BargeUser>();
            LockedState = BargeConferenceLockedState.None;
        }

        public string DisplayText { get; set; }

        public int MaxUserCount { get; set; }

        public int CurrentUserCount { get; set; }

        public BargeConferenceLockedState LockedState { get; set; }

        public List<BargeUser> BargedUsers { get; set; }
    }

    public class BargeUser
    {
        public string DisplayText { get; set; }

        public string Number { get; set; }

        public string Status { get; set; }
    }
}
