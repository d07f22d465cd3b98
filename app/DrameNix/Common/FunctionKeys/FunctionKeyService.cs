/*
 * Builds the list of function key handlers offered at log on and assigns the left, middle and
 * right keys from CloudHub settings. The list always starts with the shared empty handler, then
 * adds handlers gated by the dial tone preference, product type, recording on demand, audio
 * history and broadcast group support. Each slot takes the first handler whose MappedFunction
 * equals the saved setting and falls back to the empty handler. Saving writes the three choices to
 * settings and reassigns the slots from the stored values. Log off clears the list and all three
 * slots.
 */
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrameNix.Common.FunctionKeys
{
    using C9CallTypes.Group.Contracts;

    using C9CloudHub.Contracts.Services;

    using C9Logging.Contracts;

    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.ProductType;
    using DrameNix.Common.Services;

    public class FunctionKeyService : BindableBase, IFunctionKeyService
    {
        private IFunctionKeyHandler _leftFunctionKey;
        private IFunctionKeyHandler _middleFunctionKey;
        private IFunctionKeyHandler _rightFunctionKey;
        private IFunctionKeyHandler _emptyFunctionKey;

        private readonly ILogService _logService;
        private readonly IContainerProvider _containerProvider;
        private readonly ICloudHubSettingsService _settingsService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ITraderProductTypeService _traderProductTypeService;

        public FunctionKeyService(ILogService logService, IContainerProvider containerProvider, 
            ICloudHubSettingsService settingsService, IUserPreferenceCacheService userPreferenceCacheService,
            ITraderProductTypeService traderProductTypeService)
        {
            _logService = logService;
            _containerProvider = containerProvider;
            _settingsService = settingsService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _traderProductTypeService = traderProductTypeService;
        }

        /// <summary>
        /// Sets the State of the first handler mapped to the key, which runs that handler's hook
        /// and LED sync when the state differs. A key that no offered handler maps is ignored.
        /// </summary>
        public void UpdateFunctionKeyState(MappedFunctionKey key, FunctionState state)
        {
            var function = AllFunctionKeys?.FirstOrDefault(fk => fk.MappedFunction == key);

            if (function != null)
            {
                // A null check guards the lookup result, which is also null when AllFunctionKeys
                // is null after log off.
                function.State = state;
            }
        }

        /// <summary>
        /// Only group handlers are searched, so a non-group key leaves every label unchanged. A
        /// null list after log off is tolerated.
        /// </summary>
        public void UpdateGroupLabel(MappedFunctionKey group, string label)
        {
            var function = AllFunctionKeys?.OfType<GroupFunctionButton>().FirstOrDefault(gfk => gfk.MappedFunction == group);
            function?.SetLabel(label);
        }

        /// <summary>
        /// Created on first use and kept for the life of the service. The same instance survives
        /// log off and is reused as the first list entry and as the fallback for each slot.
        /// </summary>
        public IFunctionKeyHandler EmptyFunctionKey => _emptyFunctionKey ?? (_emptyFunctionKey = new EmptyFunctionButton(_logService, _containerProvider.Resolve<IFunctionService>()));

        public List<IFunctionKeyHandler> AllFunctionKeys { get; private set; }

        public void OnLogOn()
        {
            // The list must exist before the slot lookups below, which read it without a null
            // check.
            InitializeAllFunctionKeys();

            // Example: if the saved left key is GlobalSearch but the product type hides global
            // search, no handler matches and the left slot gets the empty handler.
            LeftFunctionKey = AllFunctionKeys.FirstOrDefault(fk => fk.MappedFunction == _settingsService.GetFunctionKey(FunctionKeys.Left)) ?? EmptyFunctionKey;
            MiddleFunctionKey = AllFunctionKeys.FirstOrDefault(fk => fk.MappedFunction == _settingsService.GetFunctionKey(FunctionKeys.Middle)) ?? EmptyFunctionKey;
            RightFunctionKey = AllFunctionKeys.FirstOrDefault(fk => fk.MappedFunction == _settingsService.GetFunctionKey(FunctionKeys.Right)) ?? EmptyFunctionKey;
        }

        public void OnLogOff()
        {
            // Slots are set to null rather than to the empty handler, so between log off and the
            // next log on they hold no handler at all.
            AllFunctionKeys = null;
            LeftFunctionKey = null;
            MiddleFunctionKey = null;
            RightFunctionKey = null;
        }

        public IFunctionKeyHandler LeftFunctionKey { get => _leftFunctionKey; set => SetProperty(ref _leftFunctionKey, value); }
        public IFunctionKeyHandler MiddleFunctionKey { get => _middleFunctionKey; set => SetProperty(ref _middleFunctionKey, value); }
        public IFunctionKeyHandler RightFunctionKey { get => _rightFunctionKey; set => SetProperty(ref _rightFunctionKey, value); }

        public async Task<bool> SaveFunctionKeysAsync(IFunctionKeyHandler functionKey1, IFunctionKeyHandler functionKey2, IFunctionKeyHandler functionKey3)
        {
            // Each argument's MappedFunction is sent as its enum name. All three arguments are
            // dereferenced, so none may be null.
            var result = await _settingsService.SaveFunctionKeys(functionKey1.MappedFunction.ToString(),
                functionKey2.MappedFunction.ToString(),
                functionKey3.MappedFunction.ToString());

            // Slots are reassigned from what settings now return, not from the arguments. A choice
            // that matches no offered handler therefore becomes the empty handler. On a false
            // result the old assignment stays.
            if (result)
            {
                LeftFunctionKey = AllFunctionKeys.FirstOrDefault(fk => fk.MappedFunction == _settingsService.GetFunctionKey(FunctionKeys.Left)) ?? EmptyFunctionKey;
                MiddleFunctionKey = AllFunctionKeys.FirstOrDefault(fk => fk.MappedFunction == _settingsService.GetFunctionKey(FunctionKeys.Middle)) ?? EmptyFunctionKey;
                RightFunctionKey = AllFunctionKeys.FirstOrDefault(fk => fk.MappedFunction == _settingsService.GetFunctionKey(FunctionKeys.Right)) ?? EmptyFunctionKey;
            }

            return result;
        }

        private void InitializeAllFunctionKeys()
        {
            var functionService = _containerProvider.Resolve<IFunctionService>();
            var recordingOnDemandHelper = _containerProvider.Resolve<IRecordingOnDemandService>();
            var prefs = _containerProvider.Resolve<IUserPreferenceCacheService>();

            var groupStore = _containerProvider.Resolve<IGroupStore>();

            // The same flag also chooses the label of the intercom DND button added below.
            var showDialToneFunctionButtons = prefs.General.DialToneProduct != DialPlanProduct.FeatureDisabled;

            // The empty handler goes first, so a saved value of None resolves to it through the
            // same lookup as any other key.
            AllFunctionKeys = new List<IFunctionKeyHandler>
            {
                EmptyFunctionKey
            };

            if (showDialToneFunctionButtons)
            {
                // only show the DND button for dial tone when the dial tone product is enabled
                AllFunctionKeys.AddRange(new List<IFunctionKeyHandler>
                {
                    new DndDialToneFunctionButton(_logService, functionService),
                    new DndIntercomDialToneFunctionButton(_logService, functionService)
                });
            }

            AllFunctionKeys.AddRange(new List<IFunctionKeyHandler>
            {
                new DndIntercomFunctionButton(_logService, functionService, noDialTone: !showDialToneFunctionButtons),
                new DynamicGroupIntercomFunctionButton(_logService, functionService)
            });

            if (_traderProductTypeService.CurrentProductType.ShouldDisplayGlobalSearch)
            {
                AllFunctionKeys.Add(new GlobalSearchFunctionButton(_logService, functionService));
            }

            if (recordingOnDemandHelper.RecordingOnDemandEnabled)
            {
                // The default-on setting decides whether this button reads "Record" or "Do Not
                // Record".
                AllFunctionKeys.Add(new RecordingOnDemandFunctionButton(_logService, functionService, recordingOnDemandHelper.RecordingOnDemandDefaultOn));
            }

            AllFunctionKeys.AddRange(new List<IFunctionKeyHandler>
            {
                new FocusModeFunctionButton(_logService, functionService),
                new SilenceFunctionButton(_logService, functionService),
                new SilenceAllFunctionButton(_logService, functionService)
            });

            if (_userPreferenceCacheService.General.AudioHistoryEnable)
            {
                AllFunctionKeys.Add(new PlaybackAudioRecordingFunctionButton(_logService, functionService, _containerProvider.Resolve<IFunctionKeyService>(), _containerProvider.Resolve<ICloudHubService>()));
            }

            if (_traderProductTypeService.CurrentProductType.AllowBroadcastGroups)
            {
                // One handler is added per group in the store, each mapped to the function key
                // derived from its group code.
                AllFunctionKeys.AddRange(groupStore.Groups.Select(gr => new GroupFunctionButton(gr, _logService, functionService)));
            }
        }
    }
}
