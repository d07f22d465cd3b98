/*
 * Describes a connection for display: label, reference, call type, state, selected page, buttons
 * and several flags. It can also refresh itself and convert itself into an invitation connection.
 */
using System;
using System.Collections.ObjectModel;
namespace DrameNix.Common.DialPadState
{
    using DrameNix.Common.Models.Groups;
    using Connection = DrameNix.Common.Models.Groups.Connection;
    using DrameNix.Contracts.Pagination;

    public interface IConnectionViewModel
    {
        string ButtonLabel { get; set; }
        string C9RefNum { get; }
        /// <summary>
        /// Uses the MineTra.Contracts CallType, not the Automation enum of the same name, and is
        /// nullable, so callers handle a missing value.
        /// </summary>
        Nullable<MineTra.Contracts.CallType> CallType { get; }
        ConnectionState State { get; set; }
        IPage SelectedPage { get; set; }
        Connection Connection { get; }
        DateTime CreatedOn { get; }
        ObservableCollection<IBtnInfo> Buttons { get; set; }
        void Refresh();
        bool IsPeerToPeer { get; }
        int FeFirmId { get; }
        bool IsExternalShoutRing { get; set; }
        bool IsActive { get; set; }
        bool AllowFloat { get; set; }
        IInvitationConnection ToInvitationConnection();
    }
}
