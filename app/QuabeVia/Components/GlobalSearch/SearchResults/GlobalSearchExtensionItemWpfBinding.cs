/*
 * Gives the generic extension search item a concrete, non-generic type fixed to `IAppearance`.
 */
using Prism.Events;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Components.Audio;
using QuabeVia.Components.Authentication.LoginServices;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using C9Logging.Contracts;
using QuabeVia.Components.RequestInvitation;


namespace QuabeVia.Components.GlobalSearch.SearchResults
{
    public class GlobalSearchExtensionItemWpfBinding : GlobalSearchExtensionItem<IAppearance>
    {
        /// <summary>
        /// Forwards every argument unchanged to the generic base, so its behaviour matches
        /// `GlobalSearchExtensionItem&lt;IAppearance&gt;` exactly.
        /// </summary>
        public GlobalSearchExtensionItemWpfBinding(IAppearanceExtension<IAppearance> underlying,
           IButtonStore buttonStore,
           IAudioDeviceManager audioDeviceManager,
           ILoginDataManager loginDataManager,
           IPaginationService paginationService,
           IClosable closable,
           ILogService logService, 
           IEventAggregator eventAggregator,
           IButtonPositionViewModel buttonPositionViewModel
           ) : base(underlying, buttonStore, audioDeviceManager, loginDataManager, paginationService, closable, logService,eventAggregator, buttonPositionViewModel)
        { }
    }
}
