/*
 * Keeps one list of floating button entries and decides which entries are added, updated or
 * dropped as button states change. Trader entries are keyed by reference string and PBX entries by
 * board index. The Update methods handle one button and report whether anything changed, while the
 * Refresh methods reconcile the whole list against a full set of current items. Each entry carries
 * a PrintIndex, where -1 means it has no slot. CalculateFloatPosition places unplaced entries into
 * the page's FLOAT slots, so it has to run after a refresh or reset.
 */
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Elements.Buttons.Cache;
using C9Logging.Contracts;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9ButtonBoard.Services
{
    public class FloatServiceNew :  IFloatServiceNew
    {

        private readonly ILogService _logService;
        private readonly Contracts.Services.Mapping.IButtonBoardMappingService _buttonBoardMappingService;
        /// <summary>
        /// Mixed list of TraderCache and PbxCache entries; OfType separates them by kind.
        /// </summary>
        private List<FloatCacheBase> _cachedItems;
        public FloatServiceNew(
            Contracts.Services.Mapping.IButtonBoardMappingService buttonBoardMappingService,
            ILogService logService
            )
        {
            _logService = logService;
            _buttonBoardMappingService = buttonBoardMappingService;
            _cachedItems = new List<FloatCacheBase>();
        }

        
        /// <summary>
        /// Returns true when a new entry passed CanAdd, or when an existing entry differed and was
        /// then removed or synced. An unchanged existing entry returns false.
        /// </summary>
        public bool UpdateTraderFloatState(string c9ref,int page, ITraderButtonStateCache state, bool isOriginalButtonOnPage,bool forceRemove = false)
        {
            bool update = false;
            var currentItem = _cachedItems.OfType<TraderCache>().FirstOrDefault(c => c.C9Ref == c9ref);
            if (currentItem == null)
            {
                if(state.GetCurrentState().CanAdd(state.GetPreviousState(), state is CloudDialToneBoxOnButtonStateCache))
                {
                    _cachedItems.Add(new TraderCache(c9ref,state, _logService));
                    update = true;
                }              
            }
            else
            {
                // Only a change in state, device or volume triggers work; identical data leaves
                // the entry untouched.
                if(!state.GetCurrentState().AreEqual(currentItem.CurrentState) || state.Device != currentItem.Device || state.Volume != currentItem.Volume)
                {
                    // forceRemove drops the entry even when CanRemove would keep it.
                    if(state.GetCurrentState().CanRemove(currentItem.CurrentState,isOriginalButtonOnPage, state is CloudDialToneBoxOnButtonStateCache) || forceRemove)
                    {                        
                        _cachedItems.Remove(currentItem);
                        update = true;
                    }
                    else
                    {
                        currentItem.SyncState();
                        update = true;
                    }
                }
            }
            return update;
        }

        /// <summary>
        /// Unlike the trader path, any existing entry makes this return true, whether it is removed
        /// or updated.
        /// </summary>
        public bool UpdatePbxFloatState(int pageNumber,bool isOriginalButtonOnPage, PbxButtonBoxPrintItem currentState)
        {
            bool update = false;
            var currentItem = _cachedItems.OfType<PbxCache>().FirstOrDefault(c => c.BoardButtonIndex == currentState.BoardIndex);
            if (currentItem == null)
            {
                if (currentState.CanAdd())
                {
                    _cachedItems.Add(new PbxCache(currentState,_logService));
                    update = true;
                }
            }
            else
            {

                if (currentState.CanRemove(isOriginalButtonOnPage))
                {
                    _cachedItems.Remove(currentItem);
                }
                else
                {
                    currentItem.UpdateState(currentState);
                }

                update = true;

            }

            return update;
        }

        /// <summary>
        /// Drops entries whose call is gone, gives matched entries the new state, and adds leftover
        /// items that pass CanAdd. Matched items are removed from the caller's pbxItems list.
        /// </summary>
        public void RefreshPbxFloats(int pageNumber, IList<PbxButtonBoxPrintItem> pbxItems)
        {
            // Iterates a copy so entries can be removed from _cachedItems inside the loop.
            var cachedPbx = _cachedItems.OfType<PbxCache>().ToList();

            foreach (var item in cachedPbx)
            {
                // A match needs both an equal call model and the same InstanceId.
                var pbx = pbxItems.FirstOrDefault(e => e.CallModel.Equals(item.CurrentState.CallModel) && e.CallModel.InstanceId == item.CurrentState.CallModel.InstanceId);

                if (pbx == null)
                {
                    _cachedItems.Remove(item);
                }
                else
                {
                    item.UpdateState(pbx);
                    pbxItems.Remove(pbx);
                }
            }



            foreach (var item in pbxItems)
            {
                if (item.CanAdd())
                {
                    _cachedItems.Add(new PbxCache(item,_logService));
                }
            }

            // Clears every entry's slot, traders included, so CalculateFloatPosition must run
            // again to place them.
            ResetFloatsPostion();

        }

        /// <summary>
        /// Keeps traders whose C9Ref is still a key and clears their slot, removes the rest, and
        /// adds entries for unmatched keys that pass CanAdd. Matched keys are removed from the
        /// caller's dictionary.
        /// </summary>
        public void RefreshTraderFloats(int pageNumber,IDictionary<string,ITraderButtonStateCache> traderItems)
        {

            var cachedTrader = _cachedItems.OfType<TraderCache>().ToList();

            foreach (var item in cachedTrader)
            {
                if (!traderItems.ContainsKey(item.C9Ref))
                {
                    _cachedItems.Remove(item);
                }
                else
                {
                    item.PrintIndex = -1;
                    traderItems.Remove(item.C9Ref);
                }
            }

            foreach (var item in traderItems)
            {
                if (item.Value.GetCurrentState().CanAdd(item.Value.GetPreviousState(), false))
                {
                    TraderCache trader = new TraderCache(item.Key, item.Value, _logService);
                    _cachedItems.Add(trader);
                }
            }                
        }

        /// <summary>
        /// Returns null when no entry has that PrintIndex; passing -1 would match an unplaced
        /// entry.
        /// </summary>
        public IFloatCache GetFloatCacheByBoardIndex(int boardIndex)
        {
            return _cachedItems.FirstOrDefault(c => c.PrintIndex == boardIndex);
        }

        public void CalculateFloatPosition(int pageNumber)
        {
            // Maps each FLOAT slot on this page, in ascending order, to whether an entry already
            // holds it. For example, slots 5 and 9 with 5 taken give {5:true, 9:false}.
            var floatFreeSpots = _buttonBoardMappingService.Mappings.Where(kvp => kvp.Value.Id == "FLOAT" && kvp.Value.OnPage == pageNumber)
                .Select(x => x.Key)
                .OrderBy(x => x)                
                .ToDictionary(x => x, x => _cachedItems.Any(c => c.PrintIndex == x));

            // Entries whose original button is on this page get no float, and entries already
            // placed keep their slot.
            foreach (var currentItem in _cachedItems.Where(x => !IsOriginalButtonOnPage(x, pageNumber)))
            {
                if (currentItem.PrintIndex == -1)
                {
                    // When no slot is free, FirstOrDefault yields a default pair with key 0, hence
                    // the Any check below. In the example, the next entry takes slot 9.
                    var item = floatFreeSpots.FirstOrDefault(x => !x.Value);
                    // When no slot is free, the item stays at -1 and is not shown.
                    if (floatFreeSpots.Any(x => !x.Value))
                    {
                        currentItem.PrintIndex = item.Key;
                        floatFreeSpots[item.Key] = true;
                    }                     
                }
            }
        }

        public void ResetFloatsPostion()
        {
            foreach (var item in _cachedItems)
            {
                item.PrintIndex = -1;
            }
        }


        public bool IsOriginalButtonOnPage(IFloatCache cache, int pageNumber)
        {
            return cache.IsOriginalButtonOnPage(_buttonBoardMappingService, pageNumber);
        }
    }
}
