/*
 * Declares an invitation service that creates, invokes, removes and ignores invitations, looks up
 * button, group and VC data, and sets up buttons. It keeps a bindable Invitations collection and
 * raises events when invitations or their buttons change or one is removed.
 */
#region Imports

using System;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;

#endregion

namespace QuabeVia.Components.RequestInvitation
{
    public interface IInvitationService
    {
        #region Methods

        Task CreateInvite( OutgoingInvitation outgoingInvitation );
        Task<StatusResponse<BtnInfo>> GetButtonInformationAsync( string c9RefNum, CancellationTokenSource tokenSource = null);

        /// <summary>
        /// Both defaults mean no filter and no cancellation, since default(CancellationToken) is
        /// CancellationToken.None. These defaults apply only to calls made through this interface
        /// type.
        /// </summary>
        Task<bool> InvitationInvoke( IEnumerable<VirtualCircuitType> invitationsChanged = null, CancellationToken ct = default( CancellationToken ) );
        void Stop();

        #endregion

        #region Fields

        ObservableCollection<IInvitationConnection> Invitations { get; }

        event EventHandler<IList<IInvitationConnection>> InvitationsChanged;
        event EventHandler<ButtonsChangedArgs> InvitationButtonsChanged;
        event EventHandler<IInvitationConnection> InvitationRemoved;

        #endregion

        /// <summary>
        /// Takes vcInstId as an int while IgnoreConnection takes it as a string, so callers convert
        /// between the two.
        /// </summary>
        void RemoveInvite( int vcInstId );

        Task<StatusResponse> IgnoreConnection( string vcInstId );

        Task<ButtonArr> SetupButton(UserInfo userInfo, string label, int groupId, string groupName,
            int vcId, string vcType, int vcInstId, string c9RefNum, int toFirmId, IPage page, bool addToLayout, bool isP2P,
            bool globalMuteExcluded = false);
        Task<StatusResponse<Group>> GetGroupAsync(int groupId, bool retry = false);
        Task<StatusResponse> GetVcIdAsync(string c9RefNum);
    }
}
