/*
 * Maps PBX calls and mapping-service entries onto button indexes and builds the
 * PbxButtonBoxPrintItem for each button. CalculateAll picks the Cisco or standard calculation
 * method from storage, rebuilds the per-index instance numbering for Cisco remote appearances, and
 * stores the map from index to call. GetItemsByCall, GetItemByIndex, HandleButtonPress and
 * GetAllItems then read that map. GetAllItems enumerates it without a null check, so CalculateAll
 * has to run before it. GetItemByIndex and HandleButtonPress treat a missing map as no calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard;
using C9ButtonBoard.Contracts;
using MineTra.Contracts;
using DalbeDex.Common.Models;
using DrameNix.Common.Pbx.Models;

namespace QuabeVia.Components.ButtonBoard.Usb
{
    public sealed class PbxButtonBoardLocationCalculator : IPbxButtonBoardLocationCalculator
    {
        private readonly IPbxLocationCalculationMethod _standardMethod;
        private readonly IPbxLocationCalculationMethod _ciscoMethod;
        private readonly IButtonBoardMappingService _buttonBoardMappingService;
        private readonly IButtonBoardButtonStorage _storage;
        /// <summary>
        /// Map from index to call, produced by CalculateAll; null until that first runs.
        /// </summary>
        private IDictionary<int, IPbxCallItem> _mappedActiveCalls;
        private IDictionary<string, IPbxCallItem> _mappedActiveSpeedDialCalls;
        /// <summary>
        /// Maps a button index to a 1-based instance number. Filled only for Cisco remote
        /// appearances and replaced on every CalculateAll.
        /// </summary>
        private IDictionary<int, int> _extensionInstanceIdMap;

        public PbxButtonBoardLocationCalculator(IButtonBoardMappingService buttonBoardMappingService, IButtonBoardButtonStorage storage)
        {
            _buttonBoardMappingService = buttonBoardMappingService;
            _storage = storage;
            _standardMethod = new PbxLocationStandardCalculationMethod();
            _ciscoMethod = new PbxLocationCiscoCalculationMethod();
        }

        public void CalculateAll()
        {
            var calculationMethod = _storage.IsCisco ? _ciscoMethod : _standardMethod;

            _extensionInstanceIdMap = new Dictionary<int, int>();

            if (_storage.IsCisco)
            {
                // Remote-appearance mappings that share an Id are numbered from 1 in ascending
                // index order. Example: indexes 5 and 2 both mapped to the same Id give 2→1 and
                // 5→2; a mapping that is alone in its group gets 1.
                var groupedMappings = _buttonBoardMappingService.Mappings.Where(kvp => kvp.Value.Type == MappingType.RemoteAppearance).GroupBy(x => x.Value.Id);

                foreach (var grp in groupedMappings.ToList())
                {
                    var ordered = grp.OrderBy(x => x.Key);

                    int instanceId = 1;

                    foreach (var item in ordered)
                    {
                        _extensionInstanceIdMap[item.Key] = instanceId++;
                    }
                }
            }

            // Non-Cisco boards leave the instance map empty, so their buttons without a call keep
            // instanceId -1 in GetItemByIndex.
            _mappedActiveCalls = calculationMethod.CalculateAll(_buttonBoardMappingService, _storage.ActiveCallModels, _storage.IsPbxRegistered);
        }

        public IEnumerable<PbxButtonBoxPrintItem> GetItemsByCall(IPbxCallItem item, bool isAdded, bool isDisconnected)
        {
            var calculationMethod = _storage.IsCisco ? _ciscoMethod : _standardMethod;

            // The method returns the indexes whose display changes for this call. Duplicates are
            // dropped and unmapped indexes skipped below, and items are built lazily as the caller
            // enumerates, always with isSpeedDial false.
            var itemsNeedingRefreshIndexes = calculationMethod.CalculateSingle(_buttonBoardMappingService, _mappedActiveCalls, item, isDisconnected, isAdded);

            foreach (var index in itemsNeedingRefreshIndexes.Distinct())
            {
                if (_buttonBoardMappingService.Mappings.TryGetValue(index, out var mapping))
                {
                    yield return GetItemByIndex(index, mapping.Id, false);
                }
            }
        }

        public PbxButtonBoxPrintItem GetItemByIndex(int index, string id, bool isSpeedDial)
        {
            IPbxCallItem mappedCallItem = null;

            // A null map or an absent index leaves mappedCallItem null, and the button is then
            // built with state NoCall and no call details.
            _mappedActiveCalls?.TryGetValue(index, out mappedCallItem);

            var state = mappedCallItem?.CallState ?? CallUiStates.NoCall;

            var isPrivacyOn = mappedCallItem?.IsPrivacyOn ?? false;

            var isConf = mappedCallItem?.Is3WayConference ?? false;
            var isHoldRecall = mappedCallItem?.IsHoldRecall ?? false;

            var isActiveCall = false;


            var name = string.Empty;
            var ext = string.Empty;

            var deviceTarget = AudioDeviceTarget.Unknown;
            var instanceId = -1;
            var contactId = string.Empty;

            if (mappedCallItem != null)
            {
                // Contacts are matched by Key against the call's ContactId converted to a string.
                var contact = _storage.Contacts?.FirstOrDefault(c => c.Key == mappedCallItem.ContactId.ToString());

                if (contact != null)
                {
                    name = CheckConference(contact.Name, mappedCallItem);
                    contactId = contact.Key;
                }
                else
                {
                    // Only the exact text "Unknown Caller", after trimming trailing spaces, takes
                    // this path. The connected number is then cut to its last 15 characters, so an
                    // 18-digit number loses its first 3.
                    if (mappedCallItem.FarEndContactName != null && mappedCallItem.FarEndContactName.TrimEnd().Equals("Unknown Caller"))
                    {
                        name = mappedCallItem.ConnectedNumber;

                        if (name.Length > 15)
                        {
                            name = name.Substring(name.Length - 15);
                        }
                    }
                    else
                    {
                        name = mappedCallItem.FarEndContactName ?? mappedCallItem.Extension;

                        // A name of exactly 16 characters is kept whole; a name of 17 or more is
                        // cut to its first 15.
                        if (name.Length > 16)
                        {
                            name = name.Substring(0, 15);
                        }
                    }

                    // On both paths the conference check runs last and can replace the label with
                    // "CONF".
                    name = CheckConference(name, mappedCallItem);
                }

                deviceTarget = mappedCallItem.DeviceTarget;
                instanceId = mappedCallItem.InstanceId;
                ext = mappedCallItem.DisplayExtension;

                // The button counts as active only when the call's ActiveInstance string equals
                // its InstanceId, the call is not HeldLocal, and either privacy is on in the
                // underlying model or the state is Connected or Active.
                isActiveCall = mappedCallItem.ActiveInstance == mappedCallItem.InstanceId.ToString() &&
                       (mappedCallItem.CallState != CallUiStates.HeldLocal) && (mappedCallItem.Underlying.IsPrivacyOn || mappedCallItem.CallState == CallUiStates.Connected || mappedCallItem.CallState == CallUiStates.Active);
            }
            else
            {
                IPbxButtonBoardItem contactEntry;

                if (isSpeedDial)
                {
                    // Without a call, the label comes from Contacts for a speed dial and from
                    // Extensions otherwise, matched on the mapping id. No match leaves the label
                    // empty.
                    contactEntry = _storage.Contacts?.FirstOrDefault(t => t.Key == id);
                }
                else
                {
                    contactEntry = _storage.Extensions?.FirstOrDefault(t => t.Key == id);
                }

                if (contactEntry != null)
                {
                    name = contactEntry.Name;
                }

                if (_extensionInstanceIdMap != null && _extensionInstanceIdMap.TryGetValue(index, out int mappedInstanceId))
                {
                    instanceId = mappedInstanceId;
                }
            }

            return new PbxButtonBoxPrintItem(name, instanceId, ext, isPrivacyOn, isActiveCall, isConf, isHoldRecall, state, deviceTarget, index, contactId, isSpeedDial, mappedCallItem);
        }

        /// <summary>
        /// A live conference always shows "CONF"; otherwise the passed-in label is kept.
        /// </summary>
        private string CheckConference(string original, IPbxCallItem callItem)
        {
            if (!callItem.IsEnded && callItem.IsConference)
            {
                return "CONF";
            }

            return original;
        }

        public PbxButtonPressedParameter HandleButtonPress(int index)
        {
            var param = new PbxButtonPressedParameter();

            // A button holding a mapped call returns that call's model and instance. Otherwise the
            // mapping decides: DirectoryNumber fills ContactId, RemoteAppearance fills Extension,
            // and other mapping types leave the parameter empty. An unmapped index is returned as
            // Index.
            if (_mappedActiveCalls != null && _mappedActiveCalls.ContainsKey(index))
            {
                var mappedCall = _mappedActiveCalls[index];

                param.CallModel = mappedCall.Underlying;
                param.InstanceId = mappedCall.InstanceId;
            }
            else 
            {
                if (_buttonBoardMappingService.Mappings.TryGetValue(index, out var mapping))
                {
                    if (mapping.Type == MappingType.DirectoryNumber)
                    {
                        param.ContactId = mapping.Id;
                    }
                    else if (mapping.Type == MappingType.RemoteAppearance)
                    {
                        param.Extension = mapping.Id;
                    }
                }
                else
                {
                    param.Index = index;
                }
            }

            return param;
        }

        public IEnumerable<PbxButtonBoxPrintItem> GetAllItems()
        {
            // Yields only indexes that currently hold a call and are mapped as RemoteAppearance;
            // buttons without a call are not included.
            foreach (var item in _mappedActiveCalls)
            {
                if (_buttonBoardMappingService.Mappings.TryGetValue(item.Key, out var mapping))
                {
                    if (mapping.Type == MappingType.RemoteAppearance)
                    {
                        yield return GetItemByIndex(item.Key, mapping.Id, false);
                    }
                }
            }
        }
    }
}
