/*
 * Shows a cloud dial-tone or PBX extension as a global-search row and decides whether it can be
 * added to a page or used to open a dial pad. The constructor sets the header from the first
 * appearance and then fills the action flags and footer from the extension's kind and state. The
 * page lookup checks every pagination page for an appearance with the same reference number as the
 * extension's first appearance. The "Add" action opens a button-position window prepared with this
 * extension. The dial-pad action toggles the dial-tone dial pad on the matching default audio
 * device when that device is usable.
 */
using Prism.Events;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Components.Audio;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Services.PbxServices;
using QuabeVia.Components.Authentication.LoginServices;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using System.Linq;
using C9Logging.Contracts;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.RequestInvitation;
using DrameNix.Common.Events;

namespace QuabeVia.Components.GlobalSearch.SearchResults
{
    public class GlobalSearchExtensionItem<T> : GlobalSearchButtonItem<IAppearanceExtension<T>> where T : IAppearance
    {
        private readonly IButtonStore _buttonStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IButtonPositionViewModel _buttonPositionViewModel;

        public GlobalSearchExtensionItem(IAppearanceExtension<T> underlying,
            IButtonStore buttonStore,
            IAudioDeviceManager audioDeviceManager,
            ILoginDataManager loginDataManager,
            IPaginationService paginationService,
            IClosable closable,
            ILogService logService,
            IEventAggregator eventAggregator,
            IButtonPositionViewModel buttonPositionViewModel
            ) : base(underlying, loginDataManager, closable, logService)
        {
            _buttonStore = buttonStore;
            _audioDeviceManager = audioDeviceManager;
            _eventAggregator = eventAggregator;
            _buttonPositionViewModel = buttonPositionViewModel;

            // An extension with no appearances gets an empty header.
            Header = underlying.Appearances.FirstOrDefault()?.ButtonLabel ?? string.Empty;

            ConfigureExtensionProperties(paginationService);
        }

        /// <summary>
        /// Cloud dial-tone and PBX extensions each get their own branches. Any other kind leaves
        /// the action flags untouched and an empty footer.
        /// </summary>
        void ConfigureExtensionProperties(IPaginationService paginationService)
        {
            switch (Underlying)
            {
                case ICdtExtensionViewModel cloudDialToneExtension:
                    // An unprovisioned cloud dial-tone extension can always be added and shows an
                    // appearance count instead of a page.
                    if (!cloudDialToneExtension.IsProvisioned)
                    {
                        CanExecuteAction = ShouldDisplayActionButton = true;
                        var appearanceCount = Underlying.Appearances.Count();
                        // One appearance on extension 101 gives "1 appearance | Extension 101";
                        // three give "3 appearances | Extension 101".
                        Footer = $"{appearanceCount} appearance{(appearanceCount == 1 ? string.Empty : "s")} | Extension {Underlying.ExtensionNumber}";
                        return;
                    }

                    if (cloudDialToneExtension.IsRegistered)
                    {
                        // The dial-pad button is shown and enabled only when the extension is an
                        // outbound channel.
                        ShowExecuteOpenDialPadAction = CanExecuteOpenDialPadAction = cloudDialToneExtension.IsOutboundChannel;
                        // Finds the first page holding an appearance whose reference number
                        // matches the extension's first appearance, which tells where the
                        // extension already sits.
                        var cloudDialTonePage = paginationService.AllPages
                            .FirstOrDefault(x => x.Items.Any(y => y.Item is IAppearance appearance &&
                                                                  appearance.C9RefNum == Underlying.Appearances.FirstOrDefault()?.C9RefNum));

                        // A favorite page gives "Favorite | Extension N"; any other result gives
                        // "Page P | Extension N".
                        Footer = (cloudDialTonePage == null || !cloudDialTonePage.IsFavorite
                                     ? $"Page {cloudDialTonePage?.Number}"
                                     : "Favorite")
                                 + $" | Extension {Underlying.ExtensionNumber}";
                    }
                    else
                    {
                        // A provisioned but unregistered cloud dial-tone extension is shown
                        // offline, and its action flags are not set here.
                        AppearOffLine = true;
                        Footer = "Offline";
                    }
                    return;

                case IPbxExtensionViewModel pbxExtension:
                    if (pbxExtension.IsRegistered)
                    {
                        // Here the outbound-channel flag is read from the wrapped `Extension`
                        // rather than from the view model itself.
                        ShowExecuteOpenDialPadAction = CanExecuteOpenDialPadAction = pbxExtension.Extension.IsOutboundChannel;
                        var pbxPage = paginationService.AllPages
                            .FirstOrDefault(x => x.Items.Any(y => y.Item is IAppearance appearance &&
                                                                  appearance.C9RefNum == Underlying.Appearances.FirstOrDefault()?.C9RefNum));

                        // A registered PBX extension can be added only while no page holds its
                        // appearance; once placed, the footer shows where it is instead of "Not
                        // Provisioned".
                        CanExecuteAction = ShouldDisplayActionButton = pbxPage == null;
                        Footer = pbxPage != null
                            ? (pbxPage.IsFavorite ? "Favorite" : $"Page {pbxPage.Number}") + $" | Extension {Underlying.ExtensionNumber}"
                            : "Not Provisioned";
                    }
                    else
                    {
                        AppearOffLine = true;
                        var notInPagination = paginationService.AllPages
                            .FirstOrDefault(x => x.Items.Any(y => y.Item is IAppearance appearance &&
                                                                  appearance.C9RefNum == Underlying.Appearances.FirstOrDefault()?.C9RefNum));

                        // Even offline, a PBX extension not yet on any page can still be added.
                        CanExecuteAction = ShouldDisplayActionButton = notInPagination == null;
                        Footer = "Offline";
                    }
                    return;

                default:
                    Footer = string.Empty;
                    return;
            }
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Add";

        public override GlobalSearchItemType ItemType => Underlying.IsRegistered ? GlobalSearchItemType.BroadcastExtension : GlobalSearchItemType.PbxExtension;

        protected override void ExecuteAction()
        {
            // The position view model must be set up with this extension before the window is
            // opened, so the window shows this extension.
            _buttonPositionViewModel.Setup(Underlying);
            // The window is requested through the event aggregator by publishing the view type,
            // not by creating the view directly.
            _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(ButtonPositionView));//Show pop up button position to select
            base.ExecuteAction();
        }

        protected override void ExecuteOpenDialPadAction()
        {
            switch (Underlying)
            {
                // The cloud dial-tone pad opens only when the extension is registered and the
                // default cloud dial-tone device is usable.
                case ICdtExtensionViewModel cloudDialToneExtension when cloudDialToneExtension.IsRegistered &&
                                                                        _audioDeviceManager.IsDeviceUsable(_audioDeviceManager.CloudDialToneDefaultDevice):
                    _buttonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.Other,
                                                       _audioDeviceManager.CloudDialToneDefaultDevice,
                                                       Underlying.ExtensionNumber);
                    break;

                case IPbxExtensionViewModel pbxExtension when pbxExtension.IsRegistered:
                    // For PBX the registration check is in the case guard and the device check is
                    // inside, so an unusable device skips the toggle.
                    if (_audioDeviceManager.IsDeviceUsable(_audioDeviceManager.PbxDefaultDevice))
                    {
                        _buttonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.Other,
                                                           _audioDeviceManager.PbxDefaultDevice,
                                                           Underlying.ExtensionNumber);
                    }
                    break;
            }

            // The base handler runs in every case, including when no dial pad was toggled.
            base.ExecuteOpenDialPadAction();
        }
    }
}
