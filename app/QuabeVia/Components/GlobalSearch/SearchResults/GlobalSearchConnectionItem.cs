/*
 * Shows an existing connection as a global-search result with an Add button that subscribes it
 * through the button connection manager. The constructor decides whether Add is enabled. When the
 * connection's reference number maps to a call type, the connection count controller must report
 * that another connection of that type can be added. If it cannot, the tooltip shows the
 * controller's status message. The header and footer come from the connection's label, its far-end
 * group name and its subscriber information.
 */
namespace QuabeVia.Components.GlobalSearch.SearchResults
{
  using System.Threading;

  using C9Logging.Contracts;
  using MineTra.Contracts;
  using DrameNix.Common;
  using DrameNix.Common.Components.ConnectionAmountControl;
  using DrameNix.Common.Controls.Dialog;

  using Community;
  using Authentication.LoginServices;
  using RequestInvitation;

  public class GlobalSearchConnectionItem : GlobalSearchButtonItem<ConnectionViewModel>
  {
    private readonly IButtonConnectionManager _buttonConnectionManager;

    public GlobalSearchConnectionItem(
      ConnectionViewModel underlying,
      ILoginDataManager loginDataManager,
      IInvitationService invitationService,
      CancellationTokenSource cancellationTokenSource,
      IButtonConnectionManager buttonConnectionManager,
      IConnectionCountController connectionCountController,
      IClosable closable,
      ILogService logService) : base(underlying, loginDataManager, closable, logService)
    {
      this._buttonConnectionManager = buttonConnectionManager;

      this.AppearOffLine = false;
      this.ShouldDisplayActionButton = true;
      // Enabled by default; it is switched off only when a call type is found and the count check
      // fails.
      this.CanExecuteAction = true;

      var callType = CallButtonTypes.GetCallType(underlying.C9RefNum);
      if (callType.HasValue == true)
      {
        var status = connectionCountController.GetStatus(callType.Value, !underlying.IsExternalShoutRing);
        this.CanExecuteAction = status == ResultStatus.CanAdd;
        if (this.CanExecuteAction == false)
        {
          this.ToolTip = connectionCountController.GetStatusMessage(status);
        }
      }

      this.Header = underlying.ButtonLabel;
      base.UpdateFooterForFarendGroupName(underlying.FeGroupName);
      base.UpdateFooterForSubscriberInformation(underlying.C9RefNum, invitationService, cancellationTokenSource);
    }

    public override bool Selectable => true;

    public override string ActionButtonText => "Add";

    public override GlobalSearchItemType ItemType => GlobalSearchItemType.Connection;

    protected override void ExecuteAction()
    {
      // The base behavior runs before the connection is subscribed.
      base.ExecuteAction();
      this._buttonConnectionManager.SubscribeCommand.Execute(this.Underlying);
    }
  }
}
