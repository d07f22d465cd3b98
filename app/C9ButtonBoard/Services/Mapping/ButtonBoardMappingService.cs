/*
 * Turns the button board's saved configuration into a table of board index to typed button
 * mapping. Sync rebuilds RawMappings, which maps each id to the raw slots it occupies (index,
 * latching, pinned), from the preference cache and the ad hoc intercom cache. Each Map method
 * first clears the Mappings entries of its own MappingType, then creates a Mapping<T> for every
 * raw slot of each id it is given. Ids with no raw slot get no button, so the Map methods only see
 * what Sync or an ad hoc intercom has put in RawMappings. Mappings is keyed by index, so whichever
 * call writes an index last decides its button.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts.Common;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.States;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Elements.Buttons;
using C9ButtonBoard.Elements.Buttons.CallType;
using C9ButtonBoard.Elements.Buttons.Function;
using C9CallTypes.CloudDialTone;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Hoot;
using C9CallTypes.Intercom;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.RingDown;
using C9CallTypes.ShoutDown;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Contacts;
using ButtonBoardShoutDownButton = QuabeVia.Components.ButtonBoard.UsbNew.Buttons.ButtonBoardShoutDownButton;

namespace C9ButtonBoard.Services.Mapping
{
	public class ButtonBoardMappingService : IButtonBoardMappingService
	{
		/// <summary>
		/// One entry per board index; ad hoc intercoms use negative indexes so they cannot collide
		/// with configured slots.
		/// </summary>
		public IDictionary<int, IMapping> Mappings { get; } =
			new ConcurrentDictionary<int, IMapping>();

		/// <summary>
		/// Filled from the preference cache by MapFunctions; keys are overwritten but never removed
		/// here.
		/// </summary>
		public IDictionary<string, string> ButtonBoardCustomLabelMapping { get; } =
			new Dictionary<string, string>();

		/// <summary>
		/// One id can occupy several slots, hence a list per id; the whole dictionary is rebuilt on
		/// each Sync.
		/// </summary>
		private IDictionary<string, List<IRawMapping>> RawMappings { get; } =
			new ConcurrentDictionary<string, List<IRawMapping>>();

		private readonly ILogService _logService;

		private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;

		/// <summary>
		/// Maps an intercom c9ref to its negative index; unlike RawMappings it survives Sync and is
		/// replayed into RawMappings there.
		/// </summary>
		private Dictionary<string, int> _adHocIntercomCache = new Dictionary<string, int>();

		public ButtonBoardMappingService(ILogService logService,
			IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService)
		{
			_logService = logService;
			_buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
		}

		/// <summary>
		/// Reads raw slots, so an id reports its indexes even if no Map call has turned them into
		/// typed mappings; the result is a lazy view over the stored list.
		/// </summary>
		public IEnumerable<int> GetIndexesById(string id)
		{
			if (RawMappings.TryGetValue(id, out var mapping))
			{
				return mapping.Select(x => x.Index);
			}

			return Enumerable.Empty<int>();
		}

		/// <summary>
		/// Returns null when nothing is mapped at that index.
		/// </summary>
		public string GetIdByIndex(int index)
		{
			if (Mappings.TryGetValue(index, out var m))
			{
				return m.Id;
			}

			return null;
		}

		public void MapGroups(IList<IGroupDialPadItem> groups)
		{
			// Clearing first drops buttons for groups no longer in the list; only groups with raw
			// slots are re-added.
			ClearMappingType(MappingType.GroupCode);
			groups.ForEach(g => { AddGroupMapping<ButtonBoardGroupButton>(g.GroupRef); });
		}

		public IEnumerable<string> GetAllDynamicIcmC9refs()
		{
			return _adHocIntercomCache.Select(x => x.Key);
		}

		#region Raw Mapping

		public void MapFunctions()
		{
			// Every function id below is looked up in RawMappings, so a function gets a button
			// only where the configuration placed its label.
			ClearMappingType(MappingType.Function);

			AddMapping<ButtonBoardFloatButton>("FLOAT", MappingType.Function);
			AddMapping<ButtonBoardPlaybackButton>("REPLAY", MappingType.Function);
			// Go-to-page ids carry a page suffix, so they are matched by prefix rather than by a
			// fixed label.
			AddGoToPageMapping();

			AddMapping<ButtonBoardDialPadLaunchButton>("DialPad", MappingType.Function);
			AddMapping<ButtonBoardC2CPrivacyButton>("C2C Priv", MappingType.Function);
			AddMapping<ButtonBoardRingDownPrivacyButton>("RD Priv", MappingType.Function);
			AddMapping<ButtonBoardIntercomDndButton>("ICM DnD", MappingType.Function);

			AddMapping<ButtonBoardAdjustVolumeButton>("Adjust Volume", MappingType.Function);

			AddMapping<ButtonBoardShoutDownSilenceButton>("Silence Shout", MappingType.Function);
			AddMapping<ButtonBoardSilenceAllButton>("Silence All", MappingType.Function);
			AddMapping<ButtonBoardShoutDownSilenceAdjustVolumeToggleButton>("Adj Vol/ Silence",
				MappingType.Function);

			AddMapping<ButtonBoardConferenceButton>("CONFERENCE", MappingType.Function);

			AddMapping<ButtonBoardC2CMuteButton>("C2C Mute", MappingType.Function);
			AddMapping<ButtonBoardHandsetToggleButton>("Handset Toggle", MappingType.Function);
			AddMapping<ButtonBoardReleaseAllButton>("Call Release", MappingType.Function);
			AddMapping<ButtonBoardDynamicIntercomButton>("Dynamic Intercom", MappingType.Function);
			AddMapping<ButtonBoardC2CDndButton>("C2C DnD", MappingType.Function);
			AddMapping<ButtonBoardFocusModeButton>("Focus", MappingType.Function);

			// These two buttons are placed at fixed indexes whatever the configuration says,
			// replacing anything already there, in addition to any configured slots for the same
			// labels.
			Mappings[C9ButtonBoardConstants.DualHandsetToggleIndex] = new Mapping<ButtonBoardHandsetToggleButton>(_logService,
				"Handset Toggle",
				C9ButtonBoardConstants.DualHandsetToggleIndex,
				true,
				false,
				MappingType.Function);

			Mappings[C9ButtonBoardConstants.CallReleaseIndex] = new Mapping<ButtonBoardReleaseAllButton>(_logService,
				"Call Release",
				C9ButtonBoardConstants.CallReleaseIndex,
				true,
				false,
				MappingType.Function);

			// Runs after the function mappings but does not depend on them.
			SetCustomLabels();
		}

		public void MapButtons(IEnumerable<IButtonDialPadItem> buttons)
		{
			ClearMappingType(MappingType.Button);
			buttons.ForEach(AddMappingsFromDialPadItem);
		}

		/// <summary>
		/// Map PBX items to button types
		/// </summary>
		public void MapPbxItems(IList<IContactInfo> contacts, IList<IExtension> extensions)
		{
			// True when no Function or GroupCode mapping uses this id, so entries whose id is
			// shared with such a mapping survive the clear.
			bool NoFunctionOrGroupMapping(string id)
			{
				return !Mappings.Any(
					m => m.Value.Id == id &&
						 (m.Value.Type == MappingType.Function || m.Value.Type == MappingType.GroupCode)
				);
			}

			ClearMappingType(MappingType.Extension, NoFunctionOrGroupMapping);
			ClearMappingType(MappingType.PbxSpeedDial, NoFunctionOrGroupMapping);

			contacts.ForEach(bbi =>
			{
				// Contacts and extensions are matched to raw slots by their Key.
				AddMapping<ButtonBoardPbxSpeedDialButton>(bbi.Key, MappingType.PbxSpeedDial);
			});

			extensions.ForEach(bbi =>
			{
				AddMapping<ButtonBoardPbxExtensionButton>(bbi.Key, MappingType.Extension);
			});
		}

		public void MapCdtItems(IList<IDialPadItem> speedDials,
			IList<IAppearanceExtension<IAppearance>> extensions)
		{
			bool NoFunctionOrGroupMapping(string id)
			{
				return !Mappings.Any(
					m => m.Value.Id == id &&
						 (m.Value.Type == MappingType.Function || m.Value.Type == MappingType.GroupCode)
				);
			}

			ClearMappingType(MappingType.CdtExtension, NoFunctionOrGroupMapping);
			ClearMappingType(MappingType.CdtSpeedDial, NoFunctionOrGroupMapping);
			ClearMappingType(MappingType.CdtSpeedDialBoxOn, NoFunctionOrGroupMapping);

			// The extension's appearance refs are dealt out over its raw slots in ascending index
			// order: extension slots at indexes 7 and 3 with appearances [a, b, c] give index 3 →
			// a, index 7 → b, and c is left unmapped.
			extensions
				.OfType<CdtExtensionModel>()
				.ToList()
				.ForEach(ext => AddListMapping<ButtonBoardCdtExtensionButton>(
					ext.ExtensionNumber,
					ext.Appearances.Select(a => a.C9RefNum).ToList(),
					MappingType.CdtExtension));

			// Speed dials are added after the CDT clears above, so they are not removed again.
			AddCdtSpeedDials(speedDials);
		}

		public void AddCdtBoxOn(IDialPadItem boxOnItem, IDialPadItem existingSpeedDial)
		{
			// Remaps the speed dial's own slots as a box-on button, always non-latching.
			AddMappingMomentary<ButtonBoardCdtBoxOnButton>(
				existingSpeedDial.C9RefNum,
				MappingType.CdtSpeedDialBoxOn);
		}

		public void RemoveCdtBoxOn(IDialPadItem existingBoxOnItem, IDialPadItem speedDial)
		{
			// Restores the same slots to a speed dial button with the configured latching.
			AddMapping<ButtonBoardCdtSpeedDialButton>(
				speedDial.C9RefNum,
				MappingType.CdtSpeedDial);
		}

		public void AddCdtSpeedDials(IList<IDialPadItem> speedDials)
		{
			foreach (var sd in speedDials.OfType<CdtSpeedDialModel>())
			{
				// Boxed-on speed dials become momentary box-on buttons instead of speed dials; the
				// continue keeps the speed dial mapping from overwriting them.
				if (sd.IsBoxedOn)
				{
					AddMappingMomentary<ButtonBoardCdtBoxOnButton>(
						sd.C9RefNum,
						MappingType.CdtSpeedDialBoxOn);
					continue;
				}

				AddMapping<ButtonBoardCdtSpeedDialButton>(
					sd.C9RefNum,
					MappingType.CdtSpeedDial);
			}
		}

		public void Sync()
		{
			// Only the raw table is cleared; typed Mappings stay until a Map method clears their
			// type.
			RawMappings.Clear();

			foreach (var bb in _buttonBoardPreferenceCacheService
				.ButtonBoard.Configuration)
			{
				// The configuration key is the board index, and the value's label becomes the id.
				MakeRawMapping(
					bb.Value.ToButtonLabel(),
					(int)bb.Key,
					bb.Value.Latched,
					bb.Value.Pinned);
			}

			// Ad hoc intercoms are replayed as latching, unpinned slots at their negative indexes.
			foreach (var adHoc in _adHocIntercomCache)
			{
				MakeRawMapping(
					adHoc.Key,
					adHoc.Value,
					true,
					false);
			}
		}

		public bool IsButtonMapped(string c9ref)
		{
			// Checking Mappings too covers entries that have no raw slot, such as fixed-index
			// functions and generated go-to-page buttons.
			return RawMappings.ContainsKey(c9ref) ||
				Mappings.Values.Any(m => m.Id == c9ref);
		}

		public bool IsDynamicIcm(string c9Ref)
		{
			return _adHocIntercomCache.ContainsKey(c9Ref);
		}

		public bool IsOnTheCurrentPage(string c9ref, int pageNumber)
		{
			// With raw slots, any slot whose mapping is on the page counts; otherwise the first
			// typed mapping with that id decides.
			if (RawMappings.TryGetValue(c9ref, out var raws))
			{
				foreach (var t in raws)
				{
					if (Mappings.TryGetValue(t.Index, out var m) && m.OnPage == pageNumber)
					{
						return true;
					}
				}
			}
			else
			{
				foreach (var pair in Mappings.Values)
				{
					if (pair.Id == c9ref)
					{
						return pair.OnPage == pageNumber;
					}
				}
			}

			return false;
		}

		public IDictionary<string, ITraderButtonStateCache> GetAllTraderMappedCaches(
			IButtonStateService stateService)
		{
			var d = new Dictionary<string, ITraderButtonStateCache>();
			foreach (var key in RawMappings.Keys)
			{
				// Only ids present in RawMappings that also have a state entry are returned.
				if (stateService.ButtonStates.ContainsKey(key))
				{
					d[key] = stateService.ButtonStates[key];
				}
			}

			return d;
		}

		// Create buttons for the paging operation
		public IEnumerable<IButtonBoardButton> GenerateIndexButtons(
			IButtonBoardService buttonBoardService)
		{
			foreach (var b in buttonBoardService
				.Storage.CurrentIndexPage.ViewableRange())
			{
				// Numbers past the user's page limit become empty buttons: with a limit of 5 and
				// numbers 4 to 7, pages 4 and 5 get go-to-page buttons and 6 and 7 are empty.
				if (b > buttonBoardService.UserInfoCacheService.Value.MaxButtonBoardPages())
				{
					yield return new ButtonBoardEmptyButton().Initialize(b);
				}
				else
				{
					// Gives ids such as "GOTO PAGE-3", the same prefix AddGoToPageMapping looks
					// for; the page number doubles as the index.
					var id = $"{"GOTO PAGE"}-{b}";
					var mapping = new Mapping<ButtonBoardGotoPageButton>(_logService,
						id,
						b,
						false,
						false,
						MappingType.Function);

					yield return mapping.MakeButtonFromMapping();
				}
			}
		}

		public void AddAdhocIntercom(string c9ref)
		{
			// Picks the highest unused negative index: with -1 and -3 taken the loop stops at -2;
			// an already known c9ref returns without change.
			var adHoc = -1;
			if (_adHocIntercomCache.ContainsKey(c9ref))
			{
				return;
			}

			while (_adHocIntercomCache.ContainsValue(adHoc))
			{
				adHoc--;
			}

			_adHocIntercomCache[c9ref] = adHoc;
			AddAdHocIntercomToMapping(c9ref, adHoc);
		}

		public void RemoveAdhocIntercom(string c9ref)
		{
			if (_adHocIntercomCache.TryGetValue(c9ref, out var index))
			{
				// Removes the intercom from the cache, its raw slot and its typed mapping, so it
				// is not replayed on the next Sync.
				_adHocIntercomCache.Remove(c9ref);
				RawMappings.Remove(c9ref);
				Mappings.Remove(index);
			}
		}

		public IEnumerable<int> GetAllSpeedDialPositionByContactId(string id)
		{
			// Same result as GetIndexesById.
			if (RawMappings != null &&
				RawMappings.TryGetValue(id, out var mapping))
			{
				return
					from m in mapping
					select m.Index;
			}

			return Enumerable.Empty<int>();
		}

		private void AddAdHocIntercomToMapping(string c9ref, int index)
		{
			// Replaces any raw slots for this c9ref with the single ad hoc slot before mapping it
			// as an intercom Button.
			var mapping = new RawMapping(index, true, false);
			RawMappings[c9ref] = new List<IRawMapping> { mapping };
			AddMapping<ButtonBoardIntercomButton>(
				c9ref,
				MappingType.Button);
		}

		private void SetCustomLabels()
		{
			foreach (var keyValuePair in _buttonBoardPreferenceCacheService
				.ButtonBoard.ButtonCustomLabelGoto)
			{
				// Entries with a null or empty key are skipped.
				if (!string.IsNullOrEmpty(keyValuePair.Key))
				{
					ButtonBoardCustomLabelMapping[keyValuePair.Key] = keyValuePair.Value;
				}
			}
		}

		private void AddListMapping<T>(
			string id,
			IList<string> convertedId,
			MappingType type)
			where T : IButtonBoardButton, new()
		{
			if (!RawMappings.ContainsKey(id))
			{
				return;
			}

			foreach (var mapping in RawMappings[id]
				.OrderBy(m => m.Index))
			{
				// If the next remaining ref is null or empty it is never removed, so that slot and
				// every later slot stay unmapped.
				var mapId = convertedId.FirstOrDefault();
				if (convertedId.Any() && !string.IsNullOrEmpty(mapId))
				{
					Mappings[mapping.Index] = new Mapping<T>(_logService,
						mapId,
						mapping.Index,
						mapping.IsLatching,
						mapping.IsPinned,
						type);

					// Removing the used ref changes the caller's list; MapCdtItems passes a fresh
					// list per extension.
					convertedId.Remove(mapId);
				}
			}
		}

		private void AddMapping<T>(
			string id,
			MappingType type)
			where T : IButtonBoardButton, new()
		{
			if (!RawMappings.ContainsKey(id))
			{
				return;
			}

			foreach (var mapping in RawMappings[id])
			{
				Mappings[mapping.Index] = new Mapping<T>(
					_logService,
					id,
					mapping.Index,
					mapping.IsLatching,
					mapping.IsPinned,
					type);
			}
		}

		private void AddMappingMomentary<T>(
			string id,
			MappingType type)
			where T : IButtonBoardButton, new()
		{
			if (!RawMappings.ContainsKey(id))
			{
				return;
			}

			foreach (var mapping in RawMappings[id])
			{
				Mappings[mapping.Index] = new Mapping<T>(
					_logService,
					id,
					mapping.Index,
					false,
					mapping.IsPinned,
					type);
			}
		}

		private void AddGroupMapping<T>(string groupCode)
			where T : IButtonBoardButton, new()
		{
			if (!RawMappings.ContainsKey(groupCode))
			{
				return;
			}

			foreach (var mapping in RawMappings[groupCode])
			{
				Mappings[mapping.Index] = new Mapping<T>(_logService,
					groupCode,
					mapping.Index,
					mapping.IsLatching,
					mapping.IsPinned,
					MappingType.GroupCode);
			}
		}

		private void AddGoToPageMapping()
		{
			// Every raw id starting with the prefix is mapped, whatever page suffix it carries.
			foreach (var kvp in RawMappings.Where(kvp => kvp.Key.StartsWith("GOTO PAGE")))
			{
				foreach (var mapping in kvp.Value)
				{
					Mappings[mapping.Index] = new Mapping<ButtonBoardGotoPageButton>(_logService,
						kvp.Key,
						mapping.Index,
						mapping.IsLatching,
						mapping.IsPinned,
						MappingType.Function);
				}
			}
		}

		private void AddMappingsFromDialPadItem(IDialPadItem dpItem)
		{
			// Dial pad items of any other type get no mapping.
			switch (dpItem)
			{
				case RingDownViewModel _:
					AddMapping<ButtonBoardRingDownButton>(
						dpItem.C9RefNum,
						MappingType.Button);
					break;

				case ShoutDownViewModel _:
					AddMapping<ButtonBoardShoutDownButton>(
						dpItem.C9RefNum,
						MappingType.Button);
					break;

				case IntercomViewModel _:
					AddMapping<ButtonBoardIntercomButton>(
						dpItem.C9RefNum,
						MappingType.Button);

					break;

				case NonMultiCastHootViewModel _:
					AddMapping<ButtonBoardHootButton>(
						dpItem.C9RefNum,
						MappingType.Button);
					break;
			}
		}

		private void ClearMappingType(MappingType type)
		{
			// Clears every entry of the type, with no extra condition.
			ClearMappingType(type, _ => true);
		}

		private void ClearMappingType(
			MappingType type,
			Func<string, bool> extraCondition)
		{
			// Iterates a snapshot so entries can be removed from Mappings during the loop.
			foreach (var kvp in Mappings.ToList())
			{
				if (kvp.Value.Type == type &&
					extraCondition(kvp.Value.Id))
				{
					Mappings.Remove(kvp.Key);
				}
			}
		}

		private void MakeRawMapping(
			string id,
			int index,
			bool isLatching,
			bool isPinned)
		{
			// Null or empty labels are dropped, so unlabelled configured slots never appear in
			// RawMappings.
			if (string.IsNullOrEmpty(id))
			{
				return;
			}

			var mapping = new RawMapping(index, isLatching, isPinned);
			if (!RawMappings.ContainsKey(id))
			{
				RawMappings[id] = new List<IRawMapping>
				{
					mapping
				};
			}
			else
			{
				// A repeated id appends another slot rather than replacing the earlier one.
				RawMappings[id].Add(mapping);
			}
		}
		#endregion

	}
}
