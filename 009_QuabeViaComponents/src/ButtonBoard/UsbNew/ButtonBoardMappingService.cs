using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.ButtonStateService.Button;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.ButtonBoardConfiguration;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.UsbNew.Buttons;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.Settings.ButtonBoard;
using C9Logging.Contracts;
using C9CallTypes.Group.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew
{
    public class ButtonBoardMappingService : IButtonBoardMappingService
    {
        private readonly ILogService _logService;
        private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;
        /// <summary>
        /// Maps each ad hoc intercom reference to the negative index AddAdhocIntercom picked for
        /// it; Sync copies these back into RawMappings after every reload.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, int> _adHocIntercomCache = new System.Collections.Generic.Dictionary<string, int>();

        /// <summary>
        /// One id can sit at several board indexes, so each key holds a list; entries are added in
        /// the order Sync enumerates them.
        /// </summary>
        private IDictionary<string, List<IRawMapping>> RawMappings { get; } = new ConcurrentDictionary<string, List<IRawMapping>>();
        /// <summary>
        /// Each index holds at most one mapping, so any later Add* call at the same index replaces
        /// the earlier entry whatever its type.
        /// </summary>
        public IDictionary<int, IMapping> Mappings { get; } = new ConcurrentDictionary<int, IMapping>();
        /// <summary>
        /// This class only adds or overwrites entries here (in SetCustomLabels), so keys dropped
        /// from the preferences stay until removed elsewhere.
        /// </summary>
        public IDictionary<string, string> ButtonBoardCustomLabelMapping { get; } = new System.Collections.Generic.Dictionary<string, string>();

        public ButtonBoardMappingService(ILogService logService,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService)
        {
            _logService = logService;
            _buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
        }

        /// <summary>
        /// Returns an empty sequence when the id has no raw entry; indexes come in the order Sync
        /// added them.
        /// </summary>
        public IEnumerable<int> GetIndexesById(string id)
        {
            return RawMappings.TryGetValue(id, out var mapping) ? mapping.Select(x => x.Index) : Enumerable.Empty<int>();
        }

        /// <summary>
        /// Returns null when nothing is mapped at the index.
        /// </summary>
        public string GetIdByIndex(int index)
        {
            return Mappings.TryGetValue(index, out var mapping) ? mapping.Id : null;
        }

        /// <summary>
        /// Clearing every group mapping first means groups missing from the new list lose their
        /// buttons; only group codes present in RawMappings get new ones.
        /// </summary>
        public void MapGroups(IList<IGroupDialPadItem> groups)
        {
            this.ClearMappingType(MappingType.ExistingGroups);
            groups.ForEach(g => AddGroupMapping<ButtonBoardGroupButton>(g.GroupRef));
        }

        public IEnumerable<string> GetAllDynamicIcmC9refs()
        {
            return _adHocIntercomCache.Select(x => x.Key);
        }

        /// <summary>
        /// The labels below are matched exactly against configured ids, so only functions placed on
        /// the board get buttons.
        /// </summary>
        public void MapFunctions()
        {
            ClearMappingType(MappingType.Function);
            AddMapping<ButtonBoardFloatButton>("FLOAT", MappingType.Function);
            AddMapping<ButtonBoardPlaybackButton>("REPLAY", MappingType.Function);
            AddGoToPageMapping();
            AddMapping<ButtonBoardDialPadLaunchButton>("DialPad", MappingType.Function);
            AddMapping<ButtonBoardC2CPrivacyButton>("C2C Priv", MappingType.Function);
            AddMapping<ButtonBoardRingDownPrivacyButton>("RD Priv", MappingType.Function);
            AddMapping<ButtonBoardIntercomDndButton>("ICM DnD", MappingType.Function);
            AddMapping<ButtonBoardAdjustVolumeButton>("Adjust Volume", MappingType.Function);
            AddMapping<ButtonBoardShoutDownSilenceButton>("Silence Shout", MappingType.Function);
            AddMapping<ButtonBoardSilenceAllButton>("Silence All", MappingType.Function);
            AddMapping<ButtonBoardShoutDownSilenceAdjustVolumeToggleButton>("Adj Vol/ Silence", MappingType.Function);
            AddMapping<ButtonBoardConferenceButton>("CONFERENCE", MappingType.Function);
            AddMapping<ButtonBoardC2CMuteButton>("C2C Mute", MappingType.Function);
            AddMapping<ButtonBoardHandsetToggleButton>("Handset Toggle", MappingType.Function);
            AddMapping<ButtonBoardReleaseAllButton>("Call Release", MappingType.Function);
            AddMapping<ButtonBoardDynamicIntercomButton>("Dynamic Intercom", MappingType.Function);
            AddMapping<ButtonBoardC2CDndButton>("C2C DnD", MappingType.Function);
            AddMapping<ButtonBoardFocusModeButton>("Focus", MappingType.Function);

            // Indexes 10001 and 10000 are written whatever the configuration holds, latching and
            // not pinned, and replace anything placed there by the calls above.
            Mappings[10001] = new Mapping<ButtonBoardHandsetToggleButton>(_logService, "Handset Toggle", 10001, true, false, MappingType.Function);
            Mappings[10000] = new Mapping<ButtonBoardReleaseAllButton>(_logService, "Call Release", 10000, true, false, MappingType.Function);
            // Custom labels are refreshed on every MapFunctions call.
            SetCustomLabels();
        }

        /// <summary>
        /// Ad hoc intercoms are stored as DialPadButton too, so this clear removes their mappings
        /// as well; one comes back only if its reference is among the items.
        /// </summary>
        public void MapButtons(IEnumerable<IButtonDialPadItem> buttons)
        {
            ClearMappingType(MappingType.DialPadButton);
            buttons.ForEach(AddMappingsFromDialPadItem);
        }

        /// <summary>
        /// A PBX mapping is removed only when no Function or ExistingGroups mapping shares its id;
        /// e.g. with a Function mapping whose id is "FLOAT", a PBX mapping with id "FLOAT" is kept.
        /// </summary>
        public void MapPbxItems(IList<IPbxButtonBoardItem> contacts, IList<IPbxButtonBoardItem> extensions)
        {
            bool NoFunctionOrGroupMapping(string id) =>
                !Mappings.Any(m => m.Value.Id == id
                                   && (m.Value.Type == MappingType.Function || m.Value.Type == MappingType.ExistingGroups));
            ClearMappingType(MappingType.PbxExtension, NoFunctionOrGroupMapping);
            ClearMappingType(MappingType.PbxContact, NoFunctionOrGroupMapping);

            contacts.ForEach(bbi => AddMapping<ButtonBoardPbxSpeedDialButton>(bbi.Key, MappingType.PbxContact));
            // Extensions are added after contacts, so a key in both lists ends up as an extension
            // button at the shared indexes.
            extensions.ForEach(bbi => AddMapping<ButtonBoardPbxExtensionButton>(bbi.Key, MappingType.PbxExtension));
        }

        /// <summary>
        /// Uses the same rule as MapPbxItems: CDT mappings whose id also belongs to a Function or
        /// ExistingGroups mapping survive the clear.
        /// </summary>
        public void MapCdtItems(IList<IDialPadItem> speedDials, IList<IAppearanceExtension<IAppearance>> extensions)
        {
            bool NoFunctionOrGroupMapping(string id) =>
                !Mappings.Any(m => m.Value.Id == id
                                   && (m.Value.Type == MappingType.Function || m.Value.Type == MappingType.ExistingGroups));

            ClearMappingType(MappingType.CdtExtensionAppearance, NoFunctionOrGroupMapping);
            ClearMappingType(MappingType.CdtSpeedDial, NoFunctionOrGroupMapping);
            ClearMappingType(MappingType.CdtBoxOn, NoFunctionOrGroupMapping);

            // Only CdtExtensionModel items count; ToList copies the appearance refs because
            // AddListMapping removes each ref once it places it.
            extensions.OfType<CdtExtensionModel>().ToList().ForEach(ext =>
                AddListMapping<ButtonBoardCdtExtensionButton>(ext.ExtensionNumber, ext.Appearances.Select(a => a.C9RefNum).ToList(), MappingType.CdtExtensionAppearance));

            AddCdtSpeedDials(speedDials);
        }

        /// <summary>
        /// Puts box-on buttons at the indexes of the existing speed dial's reference, overwriting
        /// its speed-dial mappings there; box-on buttons never latch.
        /// </summary>
        public void AddCdtBoxOn(IDialPadItem boxOnItem, IDialPadItem existingSpeedDial)
        {
            AddMappingMomentary<ButtonBoardCdtBoxOnButton>(existingSpeedDial.C9RefNum, MappingType.CdtBoxOn);
        }

        /// <summary>
        /// Restores speed-dial buttons at the indexes of speedDial's reference, overwriting the
        /// box-on mappings there.
        /// </summary>
        public void RemoveCdtBoxOn(IDialPadItem existingBoxOnItem, IDialPadItem speedDial)
        {
            AddMapping<ButtonBoardCdtSpeedDialButton>(speedDial.C9RefNum, MappingType.CdtSpeedDial);
        }

        /// <summary>
        /// Does not clear anything itself; items that are not CdtSpeedDialModel are skipped.
        /// </summary>
        public void AddCdtSpeedDials(IList<IDialPadItem> speedDials)
        {
            foreach (var speedDial in speedDials.OfType<CdtSpeedDialModel>())
            {
                if (speedDial.IsBoxedOn)
                {
                    AddMappingMomentary<ButtonBoardCdtBoxOnButton>(speedDial.C9RefNum, MappingType.CdtBoxOn);
                }
                else
                {
                    AddMapping<ButtonBoardCdtSpeedDialButton>(speedDial.C9RefNum, MappingType.CdtSpeedDial);
                }
            }
        }

        /// <summary>
        /// Rebuilds only RawMappings; Mappings keeps its old entries until the Map* methods run
        /// again.
        /// </summary>
        public void Sync()
        {
            RawMappings.Clear();

            var buttonBoardConfig = _buttonBoardPreferenceCacheService.ButtonBoard;
            foreach (var kvp in buttonBoardConfig.Configuration)
            {
                // The configuration key, cast to int, is the board index; empty labels are dropped
                // in MakeRawMapping.
                MakeRawMapping(kvp.Value.ToButtonLabel(), (int) kvp.Key,
                    kvp.Value.Latched, kvp.Value.Pinned);
            }

            // If an ad hoc reference equals a configured label, its negative index is appended to
            // that label's list.
            foreach (var kvp in _adHocIntercomCache)
            {
                MakeRawMapping(kvp.Key, kvp.Value, true, false);
            }
        }

        public bool IsButtonMapped(String c9ref)
        {
            // Also true for ids only present in Mappings, such as the fixed Handset Toggle and
            // Call Release entries at 10000 and 10001.
            return RawMappings.ContainsKey(c9ref) || Mappings.Values.Any(m => m.Id == c9ref);
        }

        public bool IsDynamicIcm(string c9Ref)
        {
            return _adHocIntercomCache.ContainsKey(c9Ref);
        }

        public bool IsOnTheCurrentPage(string c9ref, int pageNumber)
        {
            // With raw entries, a position counts only if a mapping exists at its index; raw
            // positions that were never mapped never match.
            if (RawMappings.TryGetValue(c9ref, out var rawMappings))
            {
                foreach (var rawMapping in rawMappings)
                {
                    if (Mappings.TryGetValue(rawMapping.Index, out var mapping) 
                        && mapping.OnPage == pageNumber)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Without raw entries, only the first mapping found with this id is checked, in
                // dictionary enumeration order.
                foreach (var mapping in Mappings.Values)
                {
                    if (mapping.Id == c9ref)
                    {
                        return mapping.OnPage == pageNumber;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only ids in RawMappings are considered, so mappings with no raw entry (the fixed
        /// 10000/10001 functions) are left out.
        /// </summary>
        public IDictionary<string, ITraderButtonStateCache> GetAllTraderMappedCaches(IButtonStateService stateService)
        {
            var mappedCaches = new Dictionary<string, ITraderButtonStateCache>();
            foreach (var c9ref in RawMappings.Keys)
            {
                if (stateService.ButtonStates.ContainsKey(c9ref))
                {
                    mappedCaches[c9ref] = stateService.ButtonStates[c9ref];
                }
            }
            return mappedCaches;
        }

        public IEnumerable<IButtonBoardButton> GenerateIndexButtons(IButtonBoardService buttonBoardService)
        {
            // Here the index also serves as a page number: beyond MaxButtonBoardPages the slot is
            // empty, otherwise it becomes a "GOTO PAGE-n" button for page n.
            foreach (var index in ButtonBox.ViewableRange(buttonBoardService.Storage.CurrentIndexPage))
            {
                if (index > buttonBoardService.UserInfoCacheService.Value.MaxButtonBoardPages())
                {
                    yield return new ButtonBoardEmptyButton()
                        .Initialize(index);
                }
                else
                {
                    var fakeLabel = $"GOTO PAGE-{index}";
                    // This mapping is only used to build the button and is never stored in
                    // Mappings.
                    var mapping = new Mapping<ButtonBoardGotoPageButton>(_logService, fakeLabel, index, false, false, MappingType.Function);
                    yield return mapping.MakeButtonFromMapping();
                }
            }
        }

        public void AddAdhocIntercom(string c9ref)
        {
            // Picks the first free negative index counting down from -1; e.g. with -1 and -3 taken
            // the result is -2. A reference already in the cache is ignored.
            var nextAvailableFakeSite = -1;
            if (!_adHocIntercomCache.ContainsKey(c9ref))
            {
                while (_adHocIntercomCache.ContainsValue(nextAvailableFakeSite))
                {
                    nextAvailableFakeSite--;
                }

                _adHocIntercomCache[c9ref] = nextAvailableFakeSite;
                AddAdHocIntercomToMapping(c9ref, nextAvailableFakeSite);
            }
        }

        /// <summary>
        /// Removes the whole raw list for the reference but only the mapping at its negative index.
        /// </summary>
        public void RemoveAdhocIntercom(string c9ref)
        {
            if (_adHocIntercomCache.TryGetValue(c9ref, out var fakeSite))
            {
                _adHocIntercomCache.Remove(c9ref);
                RawMappings.Remove(c9ref);
                Mappings.Remove(fakeSite);
            }
        }

        public IEnumerable<int> GetAllSpeedDialPositionByContactId(string id)
        {
            // Gives the same result as GetIndexesById.
            if (RawMappings != null && RawMappings.TryGetValue(id, out var mappings))
            {
                return mappings.Select(m => m.Index);
            }

            return Enumerable.Empty<int>();
        }

        /// <summary>
        /// Replaces any raw list for this reference with just the negative index, so its configured
        /// positions are dropped from RawMappings until the next Sync.
        /// </summary>
        private void AddAdHocIntercomToMapping(string c9ref, int index)
        {
            var rawMapping = new RawMapping(index, true, false);
            RawMappings[c9ref] = new List<IRawMapping> { rawMapping };
            AddMapping<ButtonBoardIntercomButton>(c9ref, MappingType.DialPadButton);
        }

        private void SetCustomLabels()
        {
            foreach (var customLabelMapping in _buttonBoardPreferenceCacheService.ButtonBoard.ButtonCustomLabelGoto)
            {
                if (!string.IsNullOrEmpty(customLabelMapping.Key))
                {
                    ButtonBoardCustomLabelMapping[customLabelMapping.Key] = customLabelMapping.Value;
                }
            }
        }

        /// <summary>
        /// Pairs the id's raw positions, in ascending index order, with refs taken from the front
        /// of convertedId, removing each ref once placed. E.g. indexes 12, 5 and 30 with refs A and
        /// B give 5→A and 12→B, and 30 stays unmapped. Each mapping's Id is the ref, not the
        /// extension id, and a null or empty first ref stops any further placement.
        /// </summary>
        private void AddListMapping<T>(string id, IList<string> convertedId, MappingType type) where T : IButtonBoardButton, new()
        {
            if (RawMappings.ContainsKey(id))
            {
                foreach (var mapping in RawMappings[id].OrderBy(mapping => mapping.Index))
                {
                    var buttons = convertedId.FirstOrDefault();
                    if (convertedId.Any() && !string.IsNullOrEmpty(buttons))
                    {
                        Mappings[mapping.Index] = new Mapping<T>(_logService, buttons, mapping.Index, mapping.IsLatching, mapping.IsPinned, type);
                        convertedId.Remove(buttons);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a mapping at every raw index of the id; does nothing when the id has no raw
        /// entry.
        /// </summary>
        private void AddMapping<T>(string id, MappingType type) where T : IButtonBoardButton, new()
        {
            if (RawMappings.ContainsKey(id))
            {
                foreach (var mapping in RawMappings[id])
                {
                    Mappings[mapping.Index] = new Mapping<T>(_logService, id, mapping.Index, mapping.IsLatching, mapping.IsPinned, type);
                }
            }
        }

        /// <summary>
        /// Same as AddMapping but forces latching off while keeping the configured pin flag.
        /// </summary>
        private void AddMappingMomentary<T>(string id, MappingType type) where T : IButtonBoardButton, new()
        {
            if (RawMappings.ContainsKey(id))
            {
                foreach (var mapping in RawMappings[id])
                {
                    Mappings[mapping.Index] = new Mapping<T>(_logService, id, mapping.Index, false, mapping.IsPinned, type);
                }
            }
        }

        private void AddGroupMapping<T>(string groupCode) where T : IButtonBoardButton, new()
        {
            if (RawMappings.ContainsKey(groupCode))
            {
                foreach (var mapping in RawMappings[groupCode])
                {
                    Mappings[mapping.Index] = new Mapping<T>(_logService, groupCode, mapping.Index, mapping.IsLatching, mapping.IsPinned, MappingType.ExistingGroups);
                }
            }
        }

        private void AddGoToPageMapping()
        {
            // Every raw id that starts with "GOTO PAGE" becomes a go-to-page button whose Id is
            // the full label.
            foreach (var pair in RawMappings.Where(kvp => kvp.Key.StartsWith("GOTO PAGE")))
            {
                foreach (var mapping in pair.Value)
                {
                    Mappings[mapping.Index] = new Mapping<ButtonBoardGotoPageButton>(_logService, pair.Key, mapping.Index, mapping.IsLatching, mapping.IsPinned, MappingType.Function);
                }
            }
        }

        private void AddMappingsFromDialPadItem(IDialPadItem dpItem)
        {
            // Dial pad item types not listed below produce no mapping.
            switch (dpItem)
            {
                case RingDownViewModel _:
                    AddMapping<ButtonBoardRingDownButton>(dpItem.C9RefNum, MappingType.DialPadButton);
                    break;
                case ShoutDownViewModel _:
                    AddMapping<ButtonBoardShoutDownButton>(dpItem.C9RefNum, MappingType.DialPadButton);
                    break;
                case IntercomViewModel _:
                    AddMapping<ButtonBoardIntercomButton>(dpItem.C9RefNum, MappingType.DialPadButton);
                    break;
                case NonMultiCastHootViewModel _:
                    AddMapping<ButtonBoardHootButton>(dpItem.C9RefNum, MappingType.DialPadButton);
                    break;
            }
        }

        private void ClearMappingType(MappingType type)
        {
            ClearMappingType(type, _ => true);
        }

        private void ClearMappingType(MappingType type, Func<string, bool> extraCondition)
        {
            // ToList takes a snapshot so that entries can be removed while looping.
            foreach (var kvp in Mappings.ToList())
            {
                if (kvp.Value.Type == type && extraCondition(kvp.Value.Id))
                {
                    Mappings.Remove(kvp.Key);
                }
            }
        }

        /// <summary>
        /// Null or empty ids are skipped; a repeated id adds another position to its list.
        /// </summary>
        private void MakeRawMapping(string id, int index, bool isLatching, bool isPinned)
        {
            if (!string.IsNullOrEmpty(id))
            {
                var raw = new RawMapping(index, isLatching, isPinned);
                if (!RawMappings.ContainsKey(id))
                {
                    RawMappings[id] = new List<IRawMapping> { raw };
                }
                else
                {
                    RawMappings[id].Add(raw);
                }
            }
        }
    }
}
