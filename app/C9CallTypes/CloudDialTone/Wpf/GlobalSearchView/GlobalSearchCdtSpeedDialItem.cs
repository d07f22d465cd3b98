/*
 * Wraps a speed dial view model as a global search result whose button resumes a held call or
 * places a new one. The constructor checks the cases in order. A line appearance in one of the
 * four hold states offers "Resume", and in any other state shows a disabled "Call" button. A
 * pending request hides the button. A registered manager allows "Call", and anything else appears
 * offline.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.GlobalSearch.SearchResults;

namespace C9CallTypes.CloudDialTone.Wpf.GlobalSearchView
{
  public class GlobalSearchCdtSpeedDialItem : GlobalSearchButtonItem<ICdtSpeedDialViewModel>
  {
    public GlobalSearchCdtSpeedDialItem(ICdtSpeedDialViewModel underlying, IPage page, ICdtManager cdtManager, ILoginDataManager loginDataManager,
      IClosable closable, ILogService logService)
      : base(underlying, loginDataManager, closable, logService)
    {
      C9Ref = underlying.C9RefNum;
      ActionButtonText = "Call";
      var cdtState = underlying.LineAppearanceModel;
      if (cdtState is not null)
      {
        var state = cdtState.State;
        AppearOffLine = false;
        ShouldDisplayActionButton = true;
        CanExecuteAction = state.IsIHold || state.IsAllHold || state.IsITransferHold || state.IsIConferenceHold;
        if (CanExecuteAction)
        {
          ActionButtonText = "Resume";
        }
      }
      else if (underlying.IsRequesting)
      {
        AppearOffLine = false;
        ShouldDisplayActionButton = false;
        CanExecuteAction = false;
      }
      else if (cdtManager.IsRegistered)
      {
        AppearOffLine = false;
        ShouldDisplayActionButton = true;
        CanExecuteAction = true;
      }
      else
      {
        AppearOffLine = true;
        ShouldDisplayActionButton = false;
        CanExecuteAction = false;
      }

      Header = underlying.ButtonLabel;
      if (page is not null)
      {
        Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";
      }
      // The separator is added only after a page label, so a favorite reads "Favorite | " followed
      // by the contact's preferred number, and no page gives the number alone.
      if (!string.IsNullOrEmpty(Footer))
      {
        Footer += " | ";
      }
      Footer += underlying.Contact.PreferredNumber;
    }

    public override bool Selectable => true;
    public override string ActionButtonText { get; }
    public override GlobalSearchItemType ItemType => GlobalSearchItemType.SpeedDial;

    protected override void ExecuteAction()
    {
      // Resume and call both go through this one call, with null as its argument.
      Underlying.InvokeAction(null);
      base.ExecuteAction();
    }
  }
}
