/*
 * Keeps activity items that are out of view reachable by placing them into float slots (pagination
 * items whose IsFloat is true) in two collections. The first is the favorite page's items, checked
 * against the list of items visible in page mode. The second is the pagination service's items,
 * checked against the scrolled compact viewport. _floatItems holds the candidate activity items in
 * insertion order, and that order decides who fills a blank float slot. Whenever the page, the
 * visible items, the compact viewport or an item's activity state changes, slots whose content is
 * now in view are blanked and blank slots are refilled from the candidates. Init must run before
 * any call that reaches the pagination service or replaces a slot.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DispatcherProvider;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C9CloudHub.Contracts.Services;

#nullable enable
namespace QuabeVia.Components.Pagination
{
    public class PaginationFloatManager : IPaginationFloatManager
    {
        /// <summary>
        /// Items shown in page mode; SetFavoritePage and SetVisibleItems replace it with a fresh
        /// copy of the caller's list rather than editing it.
        /// </summary>
        private List<IDialPadItem> _visibleItems;
        private IPage? _favoritePage;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ICloudHubService _cloudHubService;
        /// <summary>
        /// Activity items currently flagged as in the activities list; SetItem keeps it free of
        /// duplicates.
        /// </summary>
        private readonly IList<IDialPadItem> _floatItems = new List<IDialPadItem>();
        private ObservableCollection<IDialPadItem> _compactFloatItems = new ObservableCollection<IDialPadItem>();
        private IPaginationLayoutEditService _layoutEditService;
        private IPaginationService _paginationService;
        private readonly DrameNix.Common.Components.Notifications.INotificationService _notificationService;
        private double _viewportWidth;
        private double _viewportHeight;
        private double _verticalOffset;
        private readonly Func<IDialPadItem, bool> _isInPageModeViewPort;
        private readonly Func<IDialPadItem, bool> _isInCompactModeViewPort;

        public PaginationFloatManager(IDispatcherProvider dispatcherProvider,
            ICloudHubService cloudHubService, DrameNix.Common.Components.Notifications.INotificationService notificationService)
        {
            _dispatcherProvider = dispatcherProvider;
            _cloudHubService = cloudHubService;
            _notificationService = notificationService;
            _visibleItems = new List<IDialPadItem>();
            // The lambda reads the field on each call, so it sees the list later assigned by
            // SetFavoritePage or SetVisibleItems rather than the empty one created here.
            _isInPageModeViewPort = i => _visibleItems.Contains(i);
            _isInCompactModeViewPort = i => IsInCompactViewport(i);
        }

        /// <summary>
        /// Must run before SetItem, SetViewPortForCompact, IsInCompactViewport or
        /// RemoveFloatAndClear, which dereference the pagination service, and before any slot is
        /// replaced, since ReplaceItem hands the layout edit service to each new slot.
        /// </summary>
        public void Init(IPaginationLayoutEditService layoutEditService, IPaginationService paginationService)
        {
            _layoutEditService = layoutEditService;
            _paginationService = paginationService;
        }

        public void SetFavoritePage(IList<IDialPadItem> items, IPage page)
        {
            // Passing the same page instance again only refreshes the visible list, through
            // SetVisibleItems.
            if (_favoritePage != page)
            {
                _visibleItems = items.ToList();

                // replaced missing floats by blank
                IList<IDialPadItem> missingFloats = new List<IDialPadItem>();
                if (_favoritePage != null)
                {
                    // ToList takes a snapshot of the filled float slots because ReplaceItem swaps
                    // entries in this same collection during the loop.
                    foreach (var floatItem in _favoritePage.Items.Where(i => i.IsFloat && !i.IsBlank)
                        .ToList())
                    {
                        // An item that is now visible is blanked on the old page; one still out of
                        // view is carried over to the new page.
                        if (_visibleItems.Contains(floatItem.Item))
                        {
                            ReplaceItem(_favoritePage.Items, floatItem, BlankDialPadItem.Instance);
                        }
                        else
                        {
                            missingFloats.Add(floatItem.Item);
                        }
                    }
                }

                _favoritePage = page;

                foreach (var floatItem in missingFloats)
                {
                    // Carried items claim the new page's blank float slots before AutoAssignAll
                    // fills the rest in _floatItems order; an item that is not an
                    // IActivityDialPadItem becomes null here and is skipped.
                    TryAddItemToFloatPosition(_favoritePage.Items, floatItem as IActivityDialPadItem, _isInPageModeViewPort);
                }

                AutoAssignAll(_favoritePage.Items, _isInPageModeViewPort);
            }
            else
            {
                SetVisibleItems(items);
            }
        }

        public void SetItem(IActivityDialPadItem item, bool isInActivitiesLit)
        {
            // The cloud hub is updated immediately, while the float bookkeeping below is queued
            // with BeginInvoke and runs later on the dispatcher thread.
            _cloudHubService.UpdateActivityItem(item, isInActivitiesLit);
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The Contains checks make a repeated call with the same state a no-op: an item is
                // added at most once and removed only if present.
                if (isInActivitiesLit && !_floatItems.Contains(item))
                {
                    _floatItems.Add(item);
                    // With no favorite page the null collection makes this call return without
                    // doing anything.
                    TryAddItemToFloatPosition(_favoritePage?.Items, item, _isInPageModeViewPort);
                    TryAddItemToFloatPosition(_paginationService.Items, item, _isInCompactModeViewPort);
                }
                else if (!isInActivitiesLit && _floatItems.Contains(item))
                {
                    _floatItems.Remove(item);

                    // if item existed in float, need to replace it with other available float
                    if (_favoritePage != null && TryRemoveItemFromFloatPosition(_favoritePage.Items, item))
                        TryAutoAssignAnotherFloatItem(_favoritePage.Items, _isInPageModeViewPort);
                    // A slot freed by the removal is handed to the next eligible candidate, one
                    // candidate per freed slot.
                    if (TryRemoveItemFromFloatPosition(_paginationService.Items, item))
                        TryAutoAssignAnotherFloatItem(_paginationService.Items, _isInCompactModeViewPort);
                }
            }));
        }

        /// <summary>
        /// Blanks favorite-page float slots whose content has become visible, then refills blank
        /// slots with candidates still out of view; with no favorite page it only stores the list.
        /// </summary>
        public void SetVisibleItems(IList<IDialPadItem> items)
        {
            _visibleItems = items.ToList();
            if (_favoritePage is null)
            {
                return;
            }

            // replace item already in page by blank
            foreach (var floatItem in _favoritePage.Items.Where(i => i.IsFloat && !i.IsBlank)
                .Select(i => i.Item)
                .ToList())
            {
                if (_visibleItems.Contains(floatItem))
                {
                    TryRemoveItemFromFloatPosition(_favoritePage.Items, floatItem as IActivityDialPadItem);
                }
            }

            AutoAssignAll(_favoritePage.Items, _isInPageModeViewPort);
        }

        public bool IsOnFavorites(IDialPadItem item)
        {
            // Uses Equals, whereas the slot lookups below compare references with ==.
            return _favoritePage?.Items.Any(i => Equals(i.Item, item)) ?? false;
        }

        /// <summary>
        /// Resets both lists and forgets the page without blanking any slots, unlike
        /// RemoveFloatAndClear.
        /// </summary>
        public void Clear()
        {
            _floatItems.Clear();
            _compactFloatItems.Clear();
            _favoritePage = null;
        }

        /// <summary>
        /// Fills blank float slots one at a time until a call reports that no blank slot or no
        /// eligible candidate is left.
        /// </summary>
        private void AutoAssignAll(ObservableCollection<IPaginationItem> items, Func<IDialPadItem, bool> viewPortChecker)
        {
            var assigned = TryAutoAssignAnotherFloatItem(items, viewPortChecker);
            while (assigned)
            {
                assigned = TryAutoAssignAnotherFloatItem(items, viewPortChecker);
            }
        }

        private bool TryAutoAssignAnotherFloatItem(ObservableCollection<IPaginationItem> items, Func<IDialPadItem, bool> viewPortChecker)
        {
            var emptyFloat = FindNextAvailablePosition(items);
            if (emptyFloat is null)
            {
                return false;
            }
            // Picks the first candidate in _floatItems order that is outside the viewport and not
            // already held by a float slot.
            var floatItem = _floatItems.FirstOrDefault(i => !viewPortChecker(i) && FindMappedPosition(items, i) is null);
            if (floatItem is null)
            {
                return false;
            }
            ReplaceItem(items, emptyFloat, floatItem);
            return true;
        }

        private bool TryRemoveItemFromFloatPosition(ObservableCollection<IPaginationItem> items,
            IActivityDialPadItem? item)
        {
            // Only the first slot mapped to the item is blanked; the true result tells callers a
            // slot was freed.
            var floatPosition = FindMappedPosition(items, item);
            if (floatPosition != null)
            {
                ReplaceItem(items, floatPosition, BlankDialPadItem.Instance);
                return true;
            }
            return false;
        }

        private void TryAddItemToFloatPosition(ObservableCollection<IPaginationItem>? items,
            IActivityDialPadItem? item, Func<IDialPadItem, bool> viewPortChecker)
        {
            if (item == null || items == null)
            {
                return;
            }
            // The item is placed only if it is out of view, allowed into activities, not already
            // in a slot, and a blank float slot exists; otherwise the call silently does nothing.
            if (!viewPortChecker(item) && item.CanAddIntoActivity && FindMappedPosition(items, item) is null)
            {
                var firstEmptyFloat = FindNextAvailablePosition(items);
                if (firstEmptyFloat is null)
                {
                    return;
                }
                ReplaceItem(items, firstEmptyFloat, item);
            }
        }

        private IPaginationItem? FindNextAvailablePosition(ObservableCollection<IPaginationItem> items)
        {
            return items.FirstOrDefault(i => i.IsFloat && i.IsBlank);
        }

        private IPaginationItem? FindMappedPosition(ObservableCollection<IPaginationItem> items, IDialPadItem? item)
        {
            return items.FirstOrDefault(i => i.IsFloat && i.Item == item);
        }

        private void ReplaceItem(ObservableCollection<IPaginationItem> items, IPaginationItem paginationItem,
            IDialPadItem contentItem)
        {
            // The slot is replaced by a new FloatPaginationItem rather than edited, so the
            // ObservableCollection raises a replace notification; a slot not in the collection
            // gives index -1 and the indexer throws.
            var index = items.IndexOf(paginationItem);
            items[index] = new FloatPaginationItem(_layoutEditService)
            {
                Item = contentItem
            };
        }

        public void RemoveFloatAndClear()
        {
            // Blanks every candidate's slot in both collections before the lists are cleared; the
            // favorite page itself is kept.
            foreach (var floatItem in _floatItems)
            {
                if (_favoritePage != null)
                    TryRemoveItemFromFloatPosition(_favoritePage.Items, floatItem as IActivityDialPadItem);
                TryRemoveItemFromFloatPosition(_paginationService.Items, floatItem as IActivityDialPadItem);
            }

            _floatItems.Clear();
            _compactFloatItems.Clear();
        }

        public void SetViewPortForCompact(double viewportWidth, double viewportHeight, double verticalOffset)
        {
            // These values feed IsInCompactViewport; until this first runs they are zero, so no
            // item counts as in view.
            _viewportWidth = viewportWidth;
            _viewportHeight = viewportHeight;
            _verticalOffset = verticalOffset;

            if (_paginationService.Items is null)
            {
                return;
            }

            // replace item already in page by blank
            foreach (var floatItem in _paginationService.Items.Where(i => i.IsFloat && !i.IsBlank)
                .Select(i => i.Item)
                .ToList())
            {
                if (_isInCompactModeViewPort(floatItem))
                {
                    TryRemoveItemFromFloatPosition(_paginationService.Items, floatItem as IActivityDialPadItem);
                }
            }

            AutoAssignAll(_paginationService.Items, _isInCompactModeViewPort);
        }

        public bool IsInCompactViewport(IDialPadItem item)
        {
            // Cell size is the minimum button width plus the left and right margins, by the button
            // height plus the top and bottom margins.
            var buttonSize = new System.Windows.Size(
                _paginationService.ApplicationSizeService.ButtonMinWidth +
                _paginationService.ApplicationSizeService.ButtonMargin.Left +
                _paginationService.ApplicationSizeService.ButtonMargin.Right,
                _paginationService.ApplicationSizeService.ButtonHeight +
                _paginationService.ApplicationSizeService.ButtonMargin.Top +
                _paginationService.ApplicationSizeService.ButtonMargin.Bottom);
            // Example: a minimum width of 100 with margins of 5 gives a 110 cell, and a 400 wide
            // viewport fits floor(3.6) = 3 per row. A viewport narrower than one cell gives 0,
            // which makes the row position infinite or NaN, so the method returns false.
            var itemPerRow = Math.Floor(_viewportWidth / buttonSize.Width);
            var paginationItem = _paginationService.Items.FirstOrDefault(p => p.Item == item);
            if (paginationItem is not null)
            {
                // Row top from the item's index: with 3 per row and a cell height of 60, index 7
                // is in row 2, so its top is 120 and its bottom 180.
                var desiredPosition = Math.Floor(_paginationService.Items.IndexOf(paginationItem) / itemPerRow) * buttonSize.Height;
                var below = desiredPosition + buttonSize.Height;

                var viewPortTop = _verticalOffset;
                var viewPortBottom = viewPortTop + _viewportHeight;
                // The row is in view if either edge lies strictly inside the viewport: an offset
                // of 100 and a height of 200 span 100 to 300, so 120 or 180 qualifies. A row with
                // both edges on or outside the bounds counts as out of view.
                return (viewPortTop < below && viewPortBottom > below) || (viewPortTop < desiredPosition && viewPortBottom > desiredPosition);
            }
            return false;
        }
    }
}
