/*
 * Keeps the list of floating button caches, trader ones keyed by C9Ref and PBX ones keyed by board
 * index, and places them into the page's FLOAT slots. The Update methods add, remove or resync one
 * cache and report whether anything changed; the Refresh methods reconcile the list with a full
 * set of items. Positions start at -1 and CalculateFloatPosition fills free FLOAT slots, so a
 * reset or refresh is followed by a position pass.
 */
using System.Collections.Generic;
using DrameNix.Contracts;
using System.Linq;
using C9ButtonBoard.Contracts;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.Usb
{
    public class FloatServiceNew : IFloatServiceNew
    {
        private readonly ILogService _logService;
        private readonly IButtonBoardMappingService _buttonBoardMappingService;
        private List<FloatCacheBase> _cachedItems;

        public FloatServiceNew(IButtonBoardMappingService buttonBoardMappingService, ILogService logService)
        {
            _logService = logService;
            _buttonBoardMappingService = buttonBoardMappingService;
            _cachedItems = new List<FloatCacheBase>();
        }

        /// <summary>
        /// Returns true when a cache is added, removed or resynced; a change in state, device or
        /// volume triggers the remove-or-sync choice, and forceRemove makes it a removal.
        /// </summary>
        public bool UpdateTraderFloatState(string c9ref, int page, ITraderButtonStateCache state, bool isOriginalButtonOnPage, bool forceRemove = false)
        {
            var hasChanges = false;
            var cache = _cachedItems
                .OfType<TraderCache>()
                .FirstOrDefault(c => c.C9Ref == c9ref);

            if (cache == null)
            {
                if (state.GetCurrentState().CanAdd(state.GetPreviousState(), state is CloudDialToneBoxOnButtonStateCache))
                {
                    _cachedItems.Add(new TraderCache(c9ref, state, _logService));
                    hasChanges = true;
                }
            }
            else
            {
                if (!state.GetCurrentState().AreEqual(cache.CurrentState) || state.Device != cache.Device || state.Volume != cache.Volume)
                {
                    if (state.GetCurrentState().CanRemove(cache.CurrentState, isOriginalButtonOnPage, state is CloudDialToneBoxOnButtonStateCache) || forceRemove)
                    {
                        _cachedItems.Remove(cache);
                        hasChanges = true;
                    }
                    else
                    {
                        cache.SyncState();
                        hasChanges = true;
                    }
                }
            }

            return hasChanges;
        }

        /// <summary>
        /// An existing cache is always reported as changed, whether it is removed or updated.
        /// </summary>
        public bool UpdatePbxFloatState(int pageNumber, bool isOriginalButtonOnPage, PbxButtonBoxPrintItem currentState)
        {
            var hasChanges = false;
            var cache = _cachedItems
                .OfType<PbxCache>()
                .FirstOrDefault(c => c.BoardButtonIndex == currentState.BoardIndex);

            if (cache == null)
            {
                if (currentState.CanAdd())
                {
                    _cachedItems.Add(new PbxCache(currentState, _logService));
                    hasChanges = true;
                }
            }
            else
            {
                if (currentState.CanRemove(isOriginalButtonOnPage))
                {
                    _cachedItems.Remove(cache);
                }
                else
                {
                    cache.UpdateState(currentState);
                }

                hasChanges = true;
            }

            return hasChanges;
        }

        /// <summary>
        /// Removes matched items from the caller's list, adds leftovers that can be added, then
        /// sets every position back to -1.
        /// </summary>
        public void RefreshPbxFloats(int pageNumber, IList<PbxButtonBoxPrintItem> pbxItems)
        {
            // ToList copies the caches so removing from _cachedItems during the loop is allowed.
            foreach (PbxCache cache in _cachedItems.OfType<PbxCache>().ToList())
            {
                // A match needs both an equal CallModel and the same InstanceId.
                var items = pbxItems.FirstOrDefault(e => e.CallModel.Equals(cache.CurrentState.CallModel) && e.CallModel.InstanceId == cache.CurrentState.CallModel.InstanceId);
                if (items == null)
                {
                    _cachedItems.Remove(cache);
                    continue;
                }

                cache.UpdateState(items);
                pbxItems.Remove(items);
            }

            foreach (PbxButtonBoxPrintItem pbxCachedItem in pbxItems)
            {
                if (pbxCachedItem.CanAdd())
                {
                    _cachedItems.Add(new PbxCache(pbxCachedItem, _logService));
                }
            }

            ResetFloatsPostion();
        }

        /// <summary>
        /// Removes kept keys from the caller's dictionary; only trader caches get their position
        /// cleared, PBX positions stay as they were.
        /// </summary>
        public void RefreshTraderFloats(int pageNumber, IDictionary<string, ITraderButtonStateCache> traderItems)
        {
            List<TraderCache> caches = _cachedItems.OfType<TraderCache>().ToList();
            foreach (TraderCache cache in caches)
            {
                if (!traderItems.ContainsKey(cache.C9Ref))
                {
                    _cachedItems.Remove(cache);
                    continue;
                }

                cache.PrintIndex = -1;
                traderItems.Remove(cache.C9Ref);
            }

            foreach (var item in traderItems)
            {
                if (item.Value.GetCurrentState().CanAdd(item.Value.GetPreviousState(), false))
                {
                    var traderCache = new TraderCache(item.Key, item.Value, _logService);
                    _cachedItems.Add(traderCache);
                }
            }
        }

        /// <summary>
        /// Returns null when no cache sits at that board index.
        /// </summary>
        public FloatCacheBase GetFloatCacheByBoardIndex(int boardIndex)
        {
            return _cachedItems.FirstOrDefault(c => c.PrintIndex == boardIndex);
        }

        public void CalculateFloatPosition(int pageNumber)
        {
            const int disabled = -1;

            // Maps each FLOAT slot on the page to whether a cache already holds it, e.g. slots 20
            // and 22 with a cache at 22 give {20: false, 22: true}.
            var availiableSlots = _buttonBoardMappingService.Mappings
                .Where(kvp => kvp.Value.Id == "FLOAT" && kvp.Value.OnPage == pageNumber)
                .Select(x => x.Key)
                .OrderBy(x => x)
                .ToDictionary(x => x, x => _cachedItems.Any(c => c.PrintIndex == x));

            // Caches whose original button is on this page are never assigned a slot.
            foreach (FloatCacheBase cachedState in _cachedItems.Where(x => !IsOriginalButtonOnPage(x, pageNumber)))
            {
                if (cachedState.PrintIndex == disabled)
                {
                    var emptySlot = availiableSlots.FirstOrDefault(x => !x.Value);

                    // When no free slot is left, the float keeps -1 and is not
                    // shown.
                    if (availiableSlots.Any(x => !x.Value))
                    {
                        // Marking the slot taken stops the next unplaced cache from getting the
                        // same one; in the example a -1 cache gets 20.
                        cachedState.PrintIndex = emptySlot.Key;
                        availiableSlots[emptySlot.Key] = true;
                    }
                }
            }
        }
        
        public void ResetFloatsPostion()
        {
            foreach (FloatCacheBase cache in _cachedItems)
            {
                cache.PrintIndex = -1;
            }
        }

        public bool IsOriginalButtonOnPage(FloatCacheBase cache, int pageNumber)
        {
            return cache.IsOriginalButtonOnPage(_buttonBoardMappingService, pageNumber);
        }
    }
}
