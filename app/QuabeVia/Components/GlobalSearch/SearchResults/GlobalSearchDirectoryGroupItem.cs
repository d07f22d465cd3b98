/*
 * Shows a directory group as a global-search result whose action starts a multi-step
 * button-creation flow toward that group. The constructor copies display fields from the group and
 * its organization, derives initials, and marks the group internal when its firm id matches the
 * signed-in user's. It also decides whether the action is allowed. Running the action closes the
 * search host and resets the chainable service. It then queues four steps (call type, self group,
 * loading the target group's user details, confirmation) and launches them with a parameter built
 * from the user, the user's own groups and the target group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.GlobalSearch;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.EnhancedDirectory;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using Group = DrameNix.Common.Models.Groups.Group;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using QuabeVia.Components.RequestInvitation;
using Prism.Commands;

namespace QuabeVia.Components.GlobalSearch.SearchResults;

public class GlobalSearchDirectoryGroupItem : GlobalSearchDirectoryItemBase<DirectoryGroup>
{
  private readonly IChainableService _chainableService;
  private readonly IClosable _closable;
  private readonly IRestCallService _restCallService;
  private readonly INotificationService _notificationService;
  private readonly IConnectionCountController _connectionCountController;
  private readonly ILogService _logService;

  public string GroupName { get; }
  public List<string> MemberIds { get; }

  public GlobalSearchDirectoryGroupItem(
    LoginInfo userInfo,
    IClosable closable,
    List<Group> selfGroups,
    DirectoryGroup underlying,
    IDirectoryService directoryService,
    IChainableService chainableService,
    IRestCallService restCallService,
    INotificationService notificationService,
    IConnectionCountController connectionCountController,
    ILogService logService)
    : base(underlying, directoryService)
  {
    this.Id = underlying.C9Id;
    this.GroupName = underlying.GroupName;
    this.FirmName = underlying.Org.C9FirmName;
    this.FirmId = underlying.Org.C9FirmId;
    this.UserInfo = userInfo;
    this.SelfGroups = selfGroups;
    this._closable = closable;
    this._chainableService = chainableService;
    this._notificationService = notificationService;
    this._connectionCountController = connectionCountController;
    this._logService = logService;
    this._restCallService = restCallService;
    // Location is the locality of the first address. It is empty when Addresses is null and null
    // when the list has no entries.
    this.Location = underlying.Addresses != null ? underlying.Addresses.FirstOrDefault()?.Locality : string.Empty;
    
    this.Initials = GetInitials(this.GroupName);
    // Compares the organization's firm id string with the user's numeric firm id converted to a
    // string.
    this.IsInternal = underlying.Org.C9FirmId == this.UserInfo.FirmId.ToString();
    this.MemberIds = underlying.PeopleIds ?? new List<string>();
    
    ActionText = "Add";
    
    // An empty member list is checked first. The count check runs only when there are members, and
    // the action is then allowed only if at least one connection type could still be created
    // between the user's groups and this group.
    if (MemberIds.Count == 0)
    {
      this.CanExecuteAction = false;
      this.ToolTip = "This group has no members to connect with";
    }
    else if (connectionCountController.GetPossibleConnectionTypesForCreation(
               selfGroups.Select(g => g.GroupId.ToString()).ToList(), this.Id, this.IsInternal).Any() ==
             false)
    {
      this.CanExecuteAction = false;
      // The tooltip is the controller's message for the shout-down and ring-down call types, given
      // the internal flag.
      this.ToolTip = connectionCountController.GetStatusMessage(
        this.IsInternal, new[] { CallType.ShoutDown, CallType.RingDown });
    }
    else
    {
      this.CanExecuteAction = true;
    }
    
    // For example, firm "X" with location "Y" gives "X · Y"; a null or empty location gives just
    // the firm name.
    this.Footer = !string.IsNullOrEmpty(Location) ? FirmName + " · " + Location : this.FirmName;
  }

  /// <summary>
  /// Removes every character that is not an ASCII letter or whitespace, splits on spaces only, and
  /// upper-cases the first letter of the first one or two words. For example, "red-sky team"
  /// becomes "redsky team" and gives "RT". A name with no letters gives an empty string, and a null
  /// name makes Regex.Replace throw.
  /// </summary>
  public static string GetInitials(string name)
  {
    var words = Regex.Replace(name, "[^a-zA-Z\\s]", "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 1)
    {
      return words[0].Substring(0, 1).ToUpper();
    }

    if (words.Length > 1)
    {
      return words[0].Substring(0, 1).ToUpper() + words[1].Substring(0, 1).ToUpper();
    }

    return string.Empty;
  }

  public override bool Selectable => true;

  public override GlobalSearchItemType ItemType => GlobalSearchItemType.CommunityGroup;

  protected override void ViewInDirectory()
  {
    this._logService.Kpi("User clicked to view a group's Directory profile.");
    // Passes the default CloseSource value, while ExecuteAction passes GlobalSearch; a null
    // closable is skipped.
    this._closable?.CloseCommand.Execute(default(CloseSource));
    base.ViewInDirectory();
  }

  protected override void ExecuteAction()
  {
    this._logService.Kpi("Directory group clicked to create a connection.");
    this._closable.CloseCommand.Execute(CloseSource.GlobalSearch);
    
    // Reset comes before the four AddStep calls, and Launch comes only after the parameter below
    // is built.
    this._chainableService.Reset();
    this._chainableService.AddStep(new ButtonCreationChooseCallTypeChainable())
      .AddStep(new ButtonCreationChooseSelfGroupChainable())
      .AddStep(new ButtonCreationLoadTargetGroupUserDetailChainable(this._restCallService, this._notificationService))
      .AddStep(new ButtonCreationConfirmationChainable());

    // Each of the user's groups becomes a creation group whose initial is the first letter of its
    // name, with no member list and the final flag set to true; an empty group name makes
    // Substring throw.
    var selfGroups = this.SelfGroups.Select(g => new ButtonCreationFirmGroup(
      g.GroupId.ToString(),
      g.GroupName,
      g.City,
      g.GroupName.Substring(0, 1),
      g.FirmName,
      g.FirmId.ToString(),
      null,
      true)).ToList();

    // The user's initials are the first letters of the first and last names, so an empty first or
    // last name throws here.
    var self = new ButtonCreationUser(
      this.UserInfo.UserId.ToString(),
      this.UserInfo.FirmName,
      this.UserInfo.FirstName + " " + this.UserInfo.LastName,
      this.UserInfo.FirstName.Substring(0, 1) + this.UserInfo.LastName.Substring(0, 1),
      string.Empty,
      selfGroups);

    // The target group carries its member ids and the internal flag, which the user's own groups
    // above do not.
    var selectedFeGroup = new ButtonCreationFirmGroup(
      this.Id,
      this.GroupName,
      this.Location,
      this.GroupName!.Substring(0, 1),
      this.FirmName,
      this.FirmId,
      this.MemberIds,
      IsInternal);

    var param = new ButtonCreationParameter(self, null, null, selectedFeGroup, IsInternal);
    this._chainableService.Launch(param);
  }
}
