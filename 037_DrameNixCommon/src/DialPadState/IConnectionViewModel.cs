/*
 * View model for one connection in the UI: its label, reference, call type, approval state, page,
 * underlying Connection, creation time and buttons, with Refresh.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Pagination;
using System;
using DrameNix.Common.Models.Groups;
using System.Collections.ObjectModel;

namespace DrameNix.Common.DialPadState
{
    public interface IConnectionViewModel
    {
        string ButtonLabel { get; set; }
        string C9RefNum { get; }
        /// <summary>
        /// CallType is nullable here, unlike ICallType.CallType, so a connection may carry no call
        /// type.
        /// </summary>
        CallType? CallType { get; }
        ConnectionState State { get; set; }

        IPage SelectedPage { get; set; }

        Connection Connection { get; }

        DateTime CreatedOn { get; }
        ObservableCollection<BtnInfo> Buttons { get; set; }
        void Refresh();
        bool IsPeerToPeer { get; }
    }

}
