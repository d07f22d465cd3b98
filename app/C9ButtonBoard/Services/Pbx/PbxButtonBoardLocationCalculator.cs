/*
 * Maps active PBX calls onto button-board positions, then turns each position into a print item
 * for display or into press parameters when a button is pressed. CalculateAll picks one of two
 * calculation methods from _storage.IsCisco and rebuilds the index-to-call map. On the
 * _ciscoMethod path it also builds an index-to-instance-number map for extension buttons.
 * GetItemsByCall, GetItemByIndex, HandleButtonPress and GetAllItems all read those maps, so their
 * results reflect the state as of the last CalculateAll. GetItemsByCall lets the chosen method
 * update the shared call map in place for a single call event.
 */
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using MineTra.Contracts;

namespace C9ButtonBoard.Services.Pbx
{
    public sealed class PbxButtonBoardLocationCalculator : IPbxButtonBoardLocationCalculator
    {
        /// <summary>
        /// Both methods are created once in the constructor, and the choice between them is made
        /// again on each call from _storage.IsCisco, so a change to that flag takes effect without
        /// rebuilding this object.
        /// </summary>
        private readonly IPbxLocationCalculationMethod _standardMethod;
        private readonly IPbxLocationCalculationMethod _ciscoMethod;
        private readonly IButtonBoardMappingService _buttonBoardMappingService;
        private readonly IButtonBoardButtonStorage _storage;
        /// <summary>
        /// Maps a button index to the call shown on it and stays null until CalculateAll runs;
        /// GetItemByIndex and HandleButtonPress check for null, while GetAllItems enumerates it
        /// directly and needs CalculateAll first.
        /// </summary>
        private IDictionary<int, IPbxCallItem> _mappedActiveCalls;
        private IDictionary<string,IPbxCallItem> _mappedActiveSpeedDialCalls;
        /// <summary>
        /// Maps a button index to its 1-based instance number among the extension buttons that
        /// share one mapping Id; it is filled only on the _ciscoMethod path.
        /// </summary>
        private IDictionary<int,int> _extensionInstanceIdMap;

        public PbxButtonBoardLocationCalculator(
            IButtonBoardMappingService buttonBoardMappingService, IButtonBoardButtonStorage storage)
        {
            _buttonBoardMappingService = buttonBoardMappingService;
            _storage = storage;
            _standardMethod = new PbxLocationStandardCalculationMethod();
            _ciscoMethod = new PbxLocationCiscoCalculationMethod();
        }

        public void CalculateAll()
        {
            var calculationMethod = _storage.IsCisco ? _ciscoMethod : _standardMethod;

            // Recreated on every run so entries for removed mappings do not survive; on the
            // standard path it stays empty, and idle buttons keep instanceId -1.
            _extensionInstanceIdMap = new Dictionary<int, int>();
            
            if (_storage.IsCisco)
            {
                var groupedMapping = _buttonBoardMappingService.Mappings
                    .Where(kvp => kvp.Value.Type == MappingType.Extension)
                    .GroupBy(x => x.Value.Id).ToList();
                
                foreach (var group in groupedMapping)
                {
                    // Example: extension buttons at indexes 7, 3 and 5 with the same mapping Id
                    // are ordered 3, 5, 7 and get instance numbers 1, 2 and 3; each distinct Id
                    // starts again at 1.
                    var orderedSpeedDialMapping = group.OrderBy(x => x.Key);
                    var exInstanceId = 1;
                    foreach (var kvp in orderedSpeedDialMapping)
                    {
                        _extensionInstanceIdMap[kvp.Key] = exInstanceId++;
                    }
                }
            }
            
            _mappedActiveCalls = calculationMethod.CalculateAll(
                _buttonBoardMappingService,
                _storage.ActiveCallModels,
                _storage.IsPbxRegistered);
        }
        
        
        public IEnumerable<PbxButtonBoxPrintItem> GetItemsByCall(IPbxCallItem item, bool isAdded, bool isDisconnected)
        {
            var calculationMethod = _storage.IsCisco ? _ciscoMethod : _standardMethod;
            
            // The method may add or remove entries in _mappedActiveCalls, and because this is an
            // iterator nothing runs, including that update, until the caller enumerates the
            // result. Distinct drops indexes reported twice, indexes without a mapping are
            // skipped, and every item is built as a non-speed-dial item.
            foreach (var index in calculationMethod
                         .CalculateSingle(_buttonBoardMappingService, _mappedActiveCalls, item, isDisconnected, isAdded)
                         .Distinct())
            {
                if (_buttonBoardMappingService.Mappings.TryGetValue(index, out var mapping))
                {
                    yield return GetItemByIndex(index, mapping.Id, false);
                }
            }
        }

        public PbxButtonBoxPrintItem GetItemByIndex(int index, string id, bool isSpeedDial)
        {
            // _mappedActiveCalls can be null before CalculateAll; the null-conditional then leaves
            // mappedCallItem null, so the button renders as idle with the defaults below.
            IPbxCallItem mappedCallItem = null;
            _mappedActiveCalls?.TryGetValue(index, out mappedCallItem);
            
            var callState = mappedCallItem?.CallState ?? CallUiStates.Idle;
            var isPrivate = mappedCallItem?.IsPrivacyOn ?? false;
            var is3Way = mappedCallItem?.Is3WayConference ?? false;
            var isHoldRecall = mappedCallItem?.IsHoldRecall ?? false;
            var isViewOnly = false;
            string label = string.Empty;
            string displayName = string.Empty;
            var deviceTarget = AudioDeviceTarget.None;
            var instanceId = -1;
            var contactId = string.Empty;
            
            if (mappedCallItem != null)
            {
                //ActiveCall include: for/ioi/shout down etc
                var contactIfFound = _storage.Contacts?.FirstOrDefault(c=>c.Key == mappedCallItem.ContactId.ToString());
                if (contactIfFound != null)
                {
                    label = CheckConference(contactIfFound.Name, mappedCallItem);
                    contactId = contactIfFound.Key;
                }
                else
                {
                    // For Freeswitch specific call type
                    if ((!string.IsNullOrEmpty(mappedCallItem.FarEndContactName)) 
                        && mappedCallItem.FarEndContactName.TrimEnd().Equals("Unknown Caller"))
                    {
                        label = mappedCallItem.ConnectedNumber;
                        if (label.Length > 15)
                            label = label.Substring(label.Length - 15);
                    }
                    else
                    {
                        // The label falls back to the extension when FarEndContactName is null. A
                        // label longer than 16 characters is cut to its first 15, so a
                        // 20-character name keeps 15 characters while a 16-character one is kept
                        // whole.
                        label = mappedCallItem.FarEndContactName ?? mappedCallItem.Extension;
                        if (label.Length > 16)
                            label = label.Substring(0,15);
                    }
                    
                    label = CheckConference(label, mappedCallItem);
                }
                
                deviceTarget = mappedCallItem.DeviceTarget;
                instanceId = mappedCallItem.InstanceId;
                displayName = mappedCallItem.DisplayExtension;
                // View-only requires that the active instance is this call's own instance and that
                // the call is not barged in but is private, conferenced or parked. Privacy is read
                // from Underlying here, while isPrivate above comes from the call item itself.
                isViewOnly = mappedCallItem.ActiveInstance == mappedCallItem.InstanceId.ToString() // isUnsupervised will be false for viewonly
                             && mappedCallItem.CallState != CallUiStates.BargedIn // Barged is not viewable
                             && (mappedCallItem.Underlying.IsPrivacyOn // private call
                                 || mappedCallItem.CallState == CallUiStates.Conferenced // conference
                                 || mappedCallItem.CallState == CallUiStates.Parked); // parked call
            }
            else
            {
                //On hook(cradle down), Extension could miss
                if (isSpeedDial)
                {
                    var contactIfFound = _storage.Contacts?.FirstOrDefault(t => t.Key == id);
                    if (contactIfFound != null)
                    {
                        label = contactIfFound.Name;
                    }
                }
                else
                {
                    var extensionIfFound = _storage.Extensions?.FirstOrDefault(t=>t.Key==id);
                    if (extensionIfFound != null)
                    {
                        label = extensionIfFound.Name;
                    }
                }

                // With no active call, an extension button still shows the instance number from
                // CalculateAll, and other buttons keep -1.
                if (_extensionInstanceIdMap?.TryGetValue(index, out var val)==true)
                {
                    instanceId = val;
                }
            }
            
            return new PbxButtonBoxPrintItem(
                label, instanceId, displayName, isPrivate, isViewOnly, is3Way, isHoldRecall, callState, deviceTarget, index, contactId, isSpeedDial, mappedCallItem);
        }

        /// <summary>
        /// A live conference always shows "CONF". Otherwise the supplied name is kept.
        /// </summary>
        private string CheckConference(string original, IPbxCallItem callItem)
        {
            return !callItem.IsEnded && callItem.IsConference
                       ? "CONF"
                       : original;
        }

        public PbxButtonPressedParameter HandleButtonPress(int index)
        {
            var pbxButtonPressedParameter = new PbxButtonPressedParameter();
            // An active call on the button wins. Otherwise the mapping type decides which single
            // field is set, a mapping of any other type leaves all of them unset, and an index
            // with no mapping is passed through as Index.
            if (_mappedActiveCalls != null && _mappedActiveCalls.ContainsKey(index))
            {
                var ioi = _mappedActiveCalls[index];
                pbxButtonPressedParameter.CallModel = ioi.Underlying;
                pbxButtonPressedParameter.InstanceId = ioi.InstanceId;
            }
            else
            {
                // FreeSwitch Per Agent/Uni Directional/Bi Directional/Non-agent parking button
                if (_buttonBoardMappingService.Mappings.TryGetValue(index, out var mapping))
                {
                    if (mapping.Type == MappingType.Park)
                    {
                        pbxButtonPressedParameter.ContactId = mapping.Id;
                    }
                    else if (mapping.Type == MappingType.Extension)
                    {
                        pbxButtonPressedParameter.Extension = mapping.Id;
                    }
                }
                else
                {
                    // Could be park button / emergency button / sys broadcast button
                    pbxButtonPressedParameter.Index = index;
                }
            }
            return pbxButtonPressedParameter;
        }

        /// <summary>
        /// Returns only indexes that hold an active call and are mapped as extensions, so idle
        /// buttons and speed-dial or park positions are left out.
        /// </summary>
        public IEnumerable<PbxButtonBoxPrintItem> GetAllItems()
        {
            foreach (var call in _mappedActiveCalls)
            {
                if (_buttonBoardMappingService.Mappings.TryGetValue(call.Key, out var mapping) &&
                    mapping.Type == MappingType.Extension)
                {
                    yield return GetItemByIndex(call.Key, mapping.Id, false);
                }
            }
        }
    }
}
