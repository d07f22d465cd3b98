/*
 * Wraps a box-on appearance model as a global search result with a "Call" button. The constructor
 * fixes the item's look once, from the wrapped model. With a line model present, the button shows
 * and is enabled only while the line is active or in the UBusy state. Without one, the item
 * appears offline and has no button.
 */
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9Logging.Contracts;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.GlobalSearch.SearchResults;

namespace C9CallTypes.CloudDialTone.Wpf.GlobalSearchView
{
  public class GlobalSearchBoxOnItem : GlobalSearchButtonItem<CdtBoxOnExtensionAppearanceModel>
  {
    public GlobalSearchBoxOnItem(CdtBoxOnExtensionAppearanceModel underlying, IPage page, ILoginDataManager loginDataManager,
      IClosable closable, ILogService logService)
      : base(underlying, loginDataManager, closable, logService)
    {
      C9Ref = underlying.C9RefNum;
      var cdtModel = underlying.Underlying;
      if (cdtModel is not null)
      {
        var state = cdtModel.State;
        AppearOffLine = false;
        ShouldDisplayActionButton = true;
        CanExecuteAction = state.IsActive || state.IsUBusy;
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
        // Footer stays unset when no page is given; otherwise it reads "Favorite" or, for example,
        // "Page 3".
        Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";
      }
    }

    public override bool Selectable => true;
    public override string ActionButtonText => "Call";
    public override GlobalSearchItemType ItemType => GlobalSearchItemType.BoxOn;

    protected override void ExecuteAction()
    {
      // The invoke always uses speakerphone mode and runs before the base action.
      Underlying.Invoke(CloudDialToneBoxedOnInvokeMode.SpeakerPhone, InvokeSource.Ui);
      base.ExecuteAction();
    }
  }
}
