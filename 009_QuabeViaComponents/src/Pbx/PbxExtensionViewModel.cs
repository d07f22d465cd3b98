/*
 * Represents one PBX extension in the UI. It holds the extension's info and the list of line
 * appearances created for it, and exposes a float toggle that is saved through the extension info
 * cache. GenerateAppearance adds appearances numbered in creation order. ReOrderLineAppearances
 * replaces that order and renumbers. GetNextAppearance looks up the matching extension in the
 * PbxManager and returns its lowest-numbered appearance not yet placed on any page. ToggleFloat
 * flips the flag, saves it, and rolls it back if the save fails; only after a successful save does
 * it tell each appearance to update.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameNix.Contracts;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DrameNix.Common.DialPadState;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Extension;
using System.Windows.Input;
using Prism.Commands;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Pbx;
using DrameNix.Common.DialPadState.Transfer;
using DrameNix.Common.DialPadState.UIClickMode;
using C9Logging.Contracts;

namespace QuabeVia.Components.Pbx
{
    public class PbxExtensionViewModel : BindableBase, IPbxExtensionViewModel, IAppearanceExtension<IPbxExtensionAppearanceViewModel>
    {
        private readonly ILogService _logService;
        private readonly PbxManager _pbxManager;
        private readonly IButtonStore _buttonStore;
        private readonly IDialogService _dialogService;
        private readonly IRingtoneService _ringtoneService;
        private readonly IUserPreferenceCacheService _userPreferenceService;
        private readonly INotificationService _notificationService;
        private IList<IPbxExtensionAppearanceViewModel> _appearances;
        private bool _isRegistered;
        private IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IPaginationFloatManager _paginationFloatManager;
        private readonly IPbxStartManager _pbxStartManager;
        private readonly IUIClickModeService _uiClickModeService;
        private bool _allowFloat;

        public PbxExtensionViewModel(ILogService logService, PbxManager pbxManager, IButtonStore buttonStore, IExtension extensionInfo, IDialogService dialogService, IRingtoneService ringtoneService, IUserPreferenceCacheService userPreferenceCacheService, INotificationService notificationService, IExtensionInfoCacheService extensionInfoCacheService, ICloudHubService cloudHubService, IPaginationFloatManager paginationFloatManager, IPbxStartManager pbxStartManager, IUIClickModeService uiClickModeService)
        {
            _notificationService = notificationService;
            _paginationFloatManager = paginationFloatManager;
            _logService = logService;
            _pbxManager = pbxManager;
            _buttonStore = buttonStore;
            _dialogService = dialogService;
            _ringtoneService = ringtoneService;
            _userPreferenceService = userPreferenceCacheService;
            _extensionInfoCacheService = extensionInfoCacheService;
            _cloudHubService = cloudHubService;
            _pbxStartManager = pbxStartManager;
            _uiClickModeService = uiClickModeService;
            Extension = extensionInfo;
            _appearances = new List<IPbxExtensionAppearanceViewModel>();
            // Going through the property setter raises a change notification, so bindings start
            // from the extension's stored float setting.
            AllowFloat = extensionInfo.AllowFloat;
            ToggleFloatCommand = new DelegateCommand(() => ToggleFloat());
        }

        #region IPbxExtensionViewModel

        public IExtension Extension { get; }

        public ICommand ToggleFloatCommand { get; }

        public bool AllowFloat
        {
            get { return _allowFloat; }
            set { SetProperty(ref _allowFloat, value); }
        }

        public IPbxExtensionAppearanceViewModel GenerateAppearance()
        {
            // The instance number is the current count plus one, so numbers start at 1 and follow
            // creation order. For example, the third call gives 3. Passing this lets each
            // appearance refer back to its extension.
            var appearance = new PbxExtensionAppearanceViewModel(_logService, _pbxManager, _buttonStore,
                this, _dialogService, _ringtoneService, _userPreferenceService, _notificationService, _appearances.Count + 1, _extensionInfoCacheService, _paginationFloatManager, _pbxStartManager, _uiClickModeService);
            _appearances.Add(appearance);
            return appearance;
        }

        public void ReOrderLineAppearances(List<IPbxExtensionAppearanceViewModel> lineAppearances)
        {
            // Union keeps the given order first, then appends any existing appearances it did not
            // contain, and drops duplicates. For example, given [C, A] with existing [A, B, C],
            // the result is [C, A, B].
            _appearances = lineAppearances.Union(_appearances).ToList();
            // Renumbers from 1 in the new order, so C=1, A=2, B=3. This keeps instance numbers
            // matching list positions.
            for (int i = 0; i < _appearances.Count; i++) _appearances[i].InstanceId = i +1;
        }

        public IEnumerable<IPbxExtensionAppearanceViewModel> Appearances
        {
            get { return _appearances; }
        }
       
        public string ExtensionNumber
        {
            get { return Extension.Number; }
        }
        
        public string DisplayName
        {
            get { return Extension.DisplayName; }
        }

        public void Clear()
        {
            // Only the list is replaced. Appearances already handed out keep their numbers, and
            // the next GenerateAppearance starts again at 1.
            _appearances = new List<IPbxExtensionAppearanceViewModel>();
        }

        public bool IsRegistered
        {
            get
            {
                return _isRegistered;
            }

            set
            {
                SetProperty(ref _isRegistered, value);
            }
        }

        #endregion

        public IPbxExtensionAppearanceViewModel GetNextAppearance(IEnumerable<IPage> pages)
        {
            // Collects the instance numbers of items, across all pages, that are appearances
            // belonging to this extension view model.
            var usedNumbers = pages.SelectMany(p => p.Items).Where(p => p.Item is IPbxExtensionAppearanceViewModel && Equals(((IPbxExtensionAppearanceViewModel)p.Item).ExtensionViewModel, this)).Select(p => p.Item).OfType<IPbxExtensionAppearanceViewModel>().Select(p => p.InstanceId);
            
            // First throws if the manager holds no extension equal to this one.
            var ext = _pbxManager.Extensions.First(p => Equals(p.Extension, Extension));
            // Picks the smallest number not already on a page. For example, with appearances 1, 2,
            // 3 and pages using 1 and 3, it picks 2. If every number is used, FirstOrDefault
            // yields 0.
            var firstAvailableAppearance = ext.Appearances.Select(p => p.InstanceId).Except(usedNumbers).OrderBy(p => p).FirstOrDefault();
            // When the pick is 0, no appearance numbered from 1 matches, so the result is null.
            return ext.Appearances.FirstOrDefault(p => p.InstanceId == firstAvailableAppearance);
        }

        public async Task ToggleFloat()
        {
            // The flag is flipped before saving so the UI reflects it at once. Mirroring it into
            // Extension makes ToDto send the new value.
            AllowFloat = !AllowFloat;
            Extension.AllowFloat = AllowFloat;

            _logService.Kpi("Float Toggle " + (AllowFloat ? "On" : "Off") + " used");
            var result = await _extensionInfoCacheService.UpdateExtensionAsync(new List<DrariRia.Dto.ExtensionInfo>() { Extension.ToDto() });
            // A failed save reverts both the view model flag and the extension, and returns before
            // the appearances are touched.
            if (!result)
            {
                _logService.Error("Updating C2C Extension Settings Failed.");
                _notificationService.Publish("The settings failed to apply. Please try again.", NotificationLevel.Error);
                AllowFloat = !AllowFloat;
                Extension.AllowFloat = AllowFloat;
                return;
            }

            // Reached only after a successful save. Each appearance then refreshes its activities
            // for the new float setting.
            foreach (var apearance in Appearances)
            {
                apearance.UpdateActivitiesOnFloat();
            }
        }
    }
}
