/*
 * Wraps a group model for display under a firm, copying its id, name, city and firm name at
 * construction. Expanding the row runs a command that, for a signed-in user, fetches fuller group
 * details from the invitation service into Detail. A navigate command opens absolute links.
 * Whether the group can be invited is judged against the user's own groups, which are held by
 * reference and read on each access.
 */
#region using

using System.Collections.ObjectModel;
using Prism.Mvvm;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Wpf.Command;
using QuabeVia.Components.RequestInvitation;
using DrameNix.Common.Components.RestCall;
using System.Threading.Tasks;
using System.Linq;
using DrameNix.Common.Models;
using System;
using System.Diagnostics;
using System.Windows.Input;
using Prism.Commands;
using DrameNix.Common.Components.Gateway;

#endregion

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class GroupViewModel : BindableBase
    {

        #region Construction

        private readonly ObservableCollection<Group> _myGroups;
        private readonly UserInfo _userInfo;
        private readonly IInvitationService _invitationService;
        private Group _detail;
        private string _toolTip;

        public GroupViewModel(Group group, 
            ObservableCollection<Group> myGroups,
            UserInfo userInfo,
            IInvitationService invitationService,
            int firmId)
        {
            Model = group;
            FirmId = firmId;
            Id = group.GroupId;
            Name = group.GroupName;
            City = group.City;
            _userInfo = userInfo;
            FirmName = group.FirmName;
            _invitationService = invitationService;
            _myGroups = myGroups;

            // OnExpanded starts here and Detail is set later, once its fetch completes.
            ExpandedCommand = new DelegateCommand(() => { OnExpanded(); });
            NavigateCommand = new DelegateCommand<string>(OnNavigate);
        }

        #endregion

        #region Properties

        private bool _isFiltered;

        public bool IsFiltered
        {
            get => _isFiltered;
            set => SetProperty(ref _isFiltered, value);
        }

        public string FirmName { get; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
        /// <summary>
        /// True when any of the user's groups shares this group's community name; it is computed on
        /// each read and raises no change notification.
        /// </summary>
        public bool CanInviteGroup => _myGroups.Select(mgrp => mgrp.CommunityName).Contains(Model.CommunityName);

        public string ToolTip
        {
            get => _toolTip;
            set => SetProperty(ref _toolTip, value);
        }

        public Group Detail
        {
            get => _detail;
            set => SetProperty(ref _detail, value);
        }

        public bool IsExpanded { get; set; }
        public ICommand ExpandedCommand { get; set; }
        public ICommand NavigateCommand { get; set; }

        #endregion

        public Group Model { get; set; }

        public int FirmId { get; }

        private void OnNavigate(string stringUri)
        {
            // Null, relative or malformed strings are ignored; only a string that parses as an
            // absolute URI starts a process.
            if (stringUri != null && Uri.TryCreate(stringUri, UriKind.Absolute, out Uri uri))
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
        }

        private async Task OnExpanded()
        {
            // Detail is cleared first so that collapsing, or having no user, leaves no stale
            // details from an earlier expansion.
            Detail = null;

            if (!IsExpanded || _userInfo == null)
            {
                return;
            }

            //Get more Group details from communities source
            StatusResponse<Group> result = await _invitationService.GetGroupAsync(Id, false);
            if (result.IsSuccessStatusCode && result.Data != null)
            {
                // Only the first group in the response is kept.
                Detail = result.Data?.FirstOrDefault();
            }
        }
    }
}
