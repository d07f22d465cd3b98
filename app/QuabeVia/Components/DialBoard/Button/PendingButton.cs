/*
 * Stands in on the dial pad for an invitation connection that is not yet a working button. Its
 * reference number, call type and firm id are read from the wrapped invitation connection, and its
 * label is copied from it once. It always reports itself as pending, takes the largest sort
 * priority and refuses latching. MakeButton hands the inner connection's group and channel data to
 * the invitation service to build the real button.
 */
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.Models.Groups;
using C9CloudHub.Elements.Buttons;
using QuabeVia.Components.RequestInvitation;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using System;
using System.Threading.Tasks;

namespace QuabeVia.Components.DialBoard.Button
{
    public class PendingButton : DialPadItem, IHardwareButtonPressAware, IPendingButton, DrameNix.Common.DialPadState.IPendingButton
    {
        private readonly IInvitationService _invitationService;

        public PendingButton(
            IInvitationConnection connectionViewModel,
            IInvitationService invitationService
        )
        {
            _invitationService = invitationService;
            Connection = connectionViewModel;
            // The label is copied here at construction, unlike the reference number, call type and
            // firm id, which are read from the connection on every access.
            ButtonLabel = connectionViewModel.ButtonLabel;
        }

        public override string C9RefNum => 
            Connection.C9RefNum;

        /// <summary>
        /// A connection without a call type makes this getter throw, with the reference number
        /// given as the parameter name.
        /// </summary>
        public override CallType CallType => 
            Connection.CallType ??
                throw new ArgumentOutOfRangeException(C9RefNum);

        /// <summary>
        /// The cache entry is built from this item alone.
        /// </summary>
        public ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService) => 
            new PendingCloudHubButtonCache(
                this
            );

        /// <summary>
        /// int.MaxValue means no other item can have a higher priority value.
        /// </summary>
        public override int SortPriority =>
            int.MaxValue;

        public IInvitationConnection Connection { get; }

        public int FeFirmId => Connection.FeFirmId;

        public override bool IsPending =>
            true;

        /// <summary>
        /// A pending button does not latch, so this call always throws.
        /// </summary>
        protected override Task ToggleIsLatching()
        {
            throw new NotSupportedException();
        }

        public async Task<ButtonArr> MakeButton(UserInfo userInfo, IPage page)
        {
            // The inner connection supplies the group, channel and instance identifiers passed
            // below.
            Connection connection = Connection.Connection;

            // The button is not added to the layout here (the pagination service puts it in the
            // pending button's place), while peer-to-peer and global-mute exclusion come from the
            // pending connection.
            return await _invitationService.SetupButton(
                userInfo,
                ButtonLabel,
                connection.GroupId,
                connection.GroupName,
                connection.VcId,
                CallButtonTypes.VcType(C9RefNum),
                connection.VcInstId,
                C9RefNum,
                FeFirmId,
                page,
                addToLayout: false,
                isP2P: Connection.IsPeerToPeer,
                connection.GlobalMuteExcluded
            );
        }

        /// <summary>
        /// Returns false for any key event or device and does nothing with its arguments.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false) => false;
    }
}
