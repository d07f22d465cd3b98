/*
 * Shows a multicast client as a Listen row in global search. The row is always online with its
 * button visible. Its action, which invokes the client's own action before the base one, is
 * enabled only while the client is neither subscribed nor subscribing.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using C9CallTypes.AudioBroadcast;
using C9Logging.Contracts;
using QuabeVia.Components.GlobalSearch.SearchResults;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchMultiCastItem : GlobalSearchButtonItem<MulticastClient>
    {
        public GlobalSearchMultiCastItem(MulticastClient underlying, IPage page, ILoginDataManager loginDataManager, IClosable closable, ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            var subscribed = underlying.Subscribed;
            var subscribing = underlying.Subscribing;

            AppearOffLine = false;
            ShouldDisplayActionButton = true;
            CanExecuteAction = !subscribed && !subscribing;

            Header = underlying.ButtonLabel;
            C9Ref = underlying.C9RefNum;

            // Footer stays unset when the client has no page.
            if (page != null)
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Listen";

        /// <summary>
        /// Shares the TvAudio item type with GlobalSearchTvAudioItem, so both kinds of row report
        /// the same type.
        /// </summary>
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.TvAudio;

        protected override void ExecuteAction()
        {
            Underlying.InvokeAction(null);
            base.ExecuteAction();
        }
    }
}
