/*
 * Wraps one PBX extension for the view and owns the appearance view models created for it, each
 * numbered by an InstanceId that matches its place in the list. GenerateAppearance adds
 * appearances in order and ReOrderLineAppearances renumbers them after a reorder, so ids stay
 * 1..n. GetNextAppearance looks up the manager's entry for the same extension and returns the
 * lowest-numbered appearance not yet placed on any page. ToggleFloat flips the float flag on both
 * the view model and the extension, saves it through the extension cache service, and either
 * reverts the flag on failure or tells every appearance to update its activities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Contracts.Pagination;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CloudHub.Contracts.Services;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace C9CallTypes.Pbx
{
    public class PbxExtensionViewModel : BindableBase, IPbxExtensionViewModel, IAppearanceExtension<IPbxExtensionAppearanceViewModel>
    {
        private readonly ILogService _logService;
        private readonly PbxManager _pbxManager;
        private readonly IButtonStore _buttonStore;
        private readonly IDialogService _dialogService;
        private readonly IRingtoneService _ringtoneService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly INotificationService _notificationService;

        /// <summary>
        /// Ordered list of appearances, where each InstanceId equals its index plus one.
        /// Appearances hands out this list object directly.
        /// </summary>
        private IList<IPbxExtensionAppearanceViewModel> _appearances;
        private bool _isRegistered;
        private IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IPaginationFloatManager _paginationFloatManager;
        private readonly IPbxStartManager _pbxStartManager;
        private readonly IUIClickModeService _uiClickModeService;

        public PbxExtensionViewModel(ILogService logService, PbxManager pbxManager, IButtonStore buttonStore, IExtension extensionInfo,
            IDialogService dialogService, IRingtoneService ringtoneService, IUserPreferenceCacheService userPreferenceCacheService,
            INotificationService notificationService, IExtensionInfoCacheService extensionInfoCacheService, 
            ICloudHubService cloudHubService, IPaginationFloatManager paginationFloatManager, IPbxStartManager pbxStartManager,
            IUIClickModeService uiClickModeService)
        {
            _logService = logService;
            _pbxManager = pbxManager;
            _buttonStore = buttonStore;
            _dialogService = dialogService;
            _ringtoneService = ringtoneService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _notificationService = notificationService;
            _extensionInfoCacheService = extensionInfoCacheService;
            _cloudHubService = cloudHubService;
            _paginationFloatManager = paginationFloatManager;
            _pbxStartManager = pbxStartManager;
            _uiClickModeService = uiClickModeService;

            Extension = extensionInfo;
            _appearances = new List<IPbxExtensionAppearanceViewModel>();
            // Seeded from the extension. ToggleFloat afterwards keeps this flag and
            // Extension.AllowFloat equal.
            AllowFloat = extensionInfo.AllowFloat;
            ToggleFloatCommand = new DelegateCommand(() => ToggleFloat());
        }

        public IExtension Extension { get; }
        public ICommand ToggleFloatCommand { get; }

        private bool _allowFloat;

        public bool AllowFloat
        {
            get { return _allowFloat; }
            set
            {
                SetProperty(ref _allowFloat, value);
            }
        }

        public IPbxExtensionAppearanceViewModel GenerateAppearance()
        {
            // The new id is the current count plus one, so with two appearances already present
            // the new one gets 3. This stays unique only while the list is numbered 1..n, which
            // ReOrderLineAppearances restores.
            var appearance = new PbxExtensionAppearanceViewModel(_logService, _pbxManager, _buttonStore, this, _dialogService, _ringtoneService,
                _userPreferenceCacheService, _notificationService, _appearances.Count + 1, _extensionInfoCacheService, 
                _paginationFloatManager, _pbxStartManager, _cloudHubService, _uiClickModeService);
            _appearances.Add(appearance);
            return appearance;
        }

        public void ReOrderLineAppearances(List<IPbxExtensionAppearanceViewModel> lineAppearances)
        {
            // Union keeps the passed appearances first, in their given order, then appends
            // existing ones not among them, dropping duplicates by default equality. For example,
            // existing [A,B,C] and passed [C,A] give [C,A,B].
            _appearances = lineAppearances.Union(_appearances).ToList();
            // Renumbers from 1 by position, so [C,A,B] becomes C=1, A=2, B=3.
            for (int i = 0; i < _appearances.Count; i++)
            {
                _appearances[i].InstanceId = i + 1;
            }
        }

        public IEnumerable<IPbxExtensionAppearanceViewModel> Appearances => _appearances;

        public string ExtensionNumber => this.Extension.Number;

        public string DisplayName => this.Extension.DisplayName;

        public void Clear()
        {
            // Swaps in a new empty list rather than emptying the old one, so a caller still
            // holding the earlier Appearances keeps its old items. The next GenerateAppearance
            // numbers from 1 again.
            _appearances = new List<IPbxExtensionAppearanceViewModel>();
        }

        public bool IsRegistered
        {
            get { return _isRegistered; }
            set
            {
                SetProperty(ref _isRegistered, value);
            }
        }

        public IPbxExtensionAppearanceViewModel GetNextAppearance(IEnumerable<IPage> pages)
        {
            // Ids of this extension's appearances that already sit on any page. The query is lazy
            // and only runs when Except enumerates it.
            var usedAppearances = pages
                .SelectMany(p => p.Items)
                .Where(p => p.Item is IPbxExtensionAppearanceViewModel viewModel && object.Equals(viewModel.ExtensionViewModel, this))
                .Select(p => ((IPbxExtensionAppearanceViewModel)p.Item).InstanceId);

            // Uses the manager's view model for the same extension, which may be a different
            // instance from this one. First throws if the manager has no matching entry.
            var extensions = _pbxManager.Extensions.First(p => object.Equals(p.Extension, Extension));

            // Picks the lowest unused id; for example, ids {1,2,3} with {1,3} used give 2. If
            // every id is used, FirstOrDefault yields 0.
            int firstAvailableAppearance = extensions.Appearances.Select(p => p.InstanceId)
                .Except(usedAppearances)
                .OrderBy(p => p)
                .FirstOrDefault();

            // Ids start at 1, so a result of 0 matches nothing and the method returns null when
            // all appearances are placed.
            return extensions.Appearances.FirstOrDefault(p => p.InstanceId == firstAvailableAppearance);
        }

        public async Task ToggleFloat()
        {
            // The flag flips before saving, so the UI shows the new state at once.
            AllowFloat = !AllowFloat;
            Extension.AllowFloat = AllowFloat;
            _logService.Kpi($"Float Toggle {(AllowFloat ? "On" : "Off")} used", Array.Empty<Loggers>());
            // Saves the extension as a one-item DTO list. A false result sends control into the
            // revert path.
            if (!await _extensionInfoCacheService.UpdateExtensionAsync(new List<ExtensionInfo> {Extension.ToDto()}))
            {
                _logService.Error("Updating C2C Extension Settings Failed.", Array.Empty<Loggers>());
                _notificationService.Publish("The settings failed to apply. Please try again.", NotificationLevel.Error);
                // Restores both copies of the flag so the view model and the extension agree with
                // the stored settings again.
                AllowFloat = !AllowFloat;
                Extension.AllowFloat = AllowFloat;
                return;
            }
            // This is reached only after a successful save, so appearances refresh their float
            // activities from the new flag.
            foreach (var appearance in Appearances)
            {
                appearance.UpdateActivitiesOnFloat();
            }
        }
    }
}
