/*
 * An invitation to connect, with call details, creation time, firm id and intercom data.
 */
using MineTra.Contracts;
using DrameNix.Common.Models.Groups;
using System;

namespace DrameNix.Common.DialPadState
{
    public interface IInvitationConnection
    {
        string ButtonLabel { get; }
        string C9RefNum { get; }
        CallType? CallType { get; }
        /// <summary>
        /// State is the only member with a setter, and its values come from ConnectionState.
        /// </summary>
        ConnectionState State { get; set; }
        Connection Connection { get; }
        DateTime CreatedOn { get; }
        bool IsPeerToPeer { get; }
        int FeFirmId { get; }
        bool IsExternalShoutRing { get; }
        bool IsActive { get; }
        bool AllowFloat { get; }
        IntercomInvitationData IntercomInvitationData { get; }
    }
}
