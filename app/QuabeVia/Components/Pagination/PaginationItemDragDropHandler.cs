/*
 * Rearranges pagination items by drag and drop between ordinary pages and the favorite page.
 * AppendDragSource and StartDrag collect up to five items from a single page. DragOver checks each
 * hover target, using CanCauseOverflow to simulate the move, and marks the target item's drop
 * method. Drop then moves the items and returns a copy of the page list along with the page to
 * select. The drag source, drop target, source page and target page are shared across these calls,
 * so Drop depends on DragOver having set the target first. Reset clears the selection and drop
 * markers after a drop or cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using GongSolutions.Wpf.DragDrop;
using DrameNix.Common.Extensions;

namespace QuabeVia.Components.Pagination
{
    public class PaginationItemDragDropHandler : DragDropHandlerBase
        , IDragDropHandler<IPaginationItem>, INotifyPropertyChanged
    {
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Holds the items selected for dragging, all from _sourcePage, in selection order; Drop
        /// inserts them in this same order.
        /// </summary>
        private readonly IList<IPaginationItem> _dragSource = new List<IPaginationItem>();
        private IPaginationItem _dropTarget;
        /// <summary>
        /// Holds the effect computed for the current _dropTarget, reused while the pointer stays
        /// over that item.
        /// </summary>
        private DragDropEffects _dragOverEffectResult;
        private IPage _sourcePage;
        private IPage _targetPage;

        public PaginationItemDragDropHandler(IPaginationService paginationService, INotificationService notificationService, IPaginationLayoutEditService paginationLayoutEditService)
            : base(paginationService, paginationLayoutEditService)
        {
            _notificationService = notificationService;
        }

        public override void DragCancelled()
        {
            Reset();
        }

        public override DragDropResult Drop(IPaginationLayoutEditService paginationLayoutEditService)
        {
            var dropTargetIndex = _targetPage.Items.IndexOf(_dropTarget);
            // New pages go into this copy of the page list, while the item changes below are made
            // directly on the existing page objects.
            var pages = LocalPaginationService.Pages.ToList();

            //Blank out the items where the items were dragged from.            
            foreach (var paginationItem in _dragSource)
            {
                // Favorite-page slots are refilled with float items and slots on other pages with
                // blank items.
                _sourcePage.Replace(paginationItem, !_sourcePage.IsFavorite ? (IPaginationItem)new BlankPaginationItem(paginationLayoutEditService) : new FloatPaginationItem(paginationLayoutEditService));
            }

            var pageToSelect = LocalPaginationService.PageOne;

            if (_targetPage.IsFavorite)
            {
                // On the favorite page each inserted item uses up one float slot at or after the
                // drop point, and blank floats are taken first. DragOver has already rejected
                // drops with too few floats behind the target.
                var floatItems = _targetPage.Items.Skip(dropTargetIndex).Where(p => p.IsFloat).ToList();
                foreach (var paginationItem in _dragSource)
                {
                    _targetPage.Items.Insert(dropTargetIndex, paginationItem);
                    dropTargetIndex++;

                    var floatItem = floatItems.FirstOrDefault(i => i.IsBlank) ?? floatItems[0];
                    _targetPage.Items.Remove(floatItem);
                    floatItems.Remove(floatItem);
                }
            }
            else
            {
                var pageIndex = pages.IndexOf(_targetPage);
                foreach (var paginationItem in _dragSource)
                {
                    _targetPage.Items.Insert(dropTargetIndex, paginationItem);
                    dropTargetIndex++;
                }

                var overflowedItems = new List<IPaginationItem>();
                // Blank slots after the inserted items absorb the overflow first; only when none
                // are left is the last item pushed out. Example with 12 spaces per page: dropping
                // 2 items at index 10 of a full page with no blanks moves old items 10 and 11 to
                // 12 and 13. Both are then removed from the end and inserted at the front, so the
                // overflow list keeps their order.
                while (_targetPage.Items.Count > PaginationService.SpacesPerPage)
                {
                    var blankItem = _targetPage.Items.Skip(dropTargetIndex).FirstOrDefault(i => i.IsBlank);

                    if (blankItem != null)
                    {
                        _targetPage.Items.Remove(blankItem);
                        continue;
                    }

                    var overflowItem = _targetPage.Items.Last();
                    _targetPage.Items.Remove(overflowItem);
                    overflowedItems.Insert(0, overflowItem);
                }
                if (overflowedItems.Any())
                {
                    // Overflowed items go to a new page placed right after the target and padded
                    // with blanks to a full page.
                    var newPage = new Page(paginationLayoutEditService)
                    {
                        Name = CreatePageName(_targetPage)
                    };
                    newPage.Items.AddRange(overflowedItems.ToList());
                    for (var i = newPage.Items.Count; i < PaginationService.SpacesPerPage; i++)
                    {
                        newPage.Items.Add(new BlankPaginationItem(paginationLayoutEditService));
                    }
                    pages.Insert(pageIndex + 1, newPage);

                    // When the target is the last of two or more displayed pages, the second
                    // displayed page is selected instead of PageOne.
                    if (LocalPaginationService.NumberOfPagesDisplayed >= 2 &&
                        _targetPage == LocalPaginationService.DisplayedPages.LastOrDefault())
                    {
                        pageToSelect = LocalPaginationService.DisplayedPages[1];
                    }
                }
            }

            // After the drop is completed the data needs to be reset.
            Reset();

            return new DragDropResult(pages, pageToSelect);
        }

        /// <summary>
        /// Names the overflow page after the target. For "Main" with "Main" and "Main_2" present,
        /// the last sorted match is "Main_2", and its number is parsed and raised to give "Main_3".
        /// With only "Main" present the result is "Main_2". For "A_B" the text after the underscore
        /// is not a number, so the result is "A_B_2". An empty name stays empty.
        /// </summary>
        private string CreatePageName(IPage page)
        {
            if (string.IsNullOrEmpty(page.Name))
            {
                return string.Empty;
            }

            var pageNameWithSameNames = LocalPaginationService.Pages
                .Where(p => p.Name.StartsWith(page.Name)).Select(p => p.Name).ToList();
            if (pageNameWithSameNames.Count > 0)
            {
                var lastPage = pageNameWithSameNames.OrderBy(p => p).Last();
                if (lastPage.Contains("_") &&
                    int.TryParse(lastPage.Split('_')[1], out var pageCount))
                {
                    return $"{lastPage.Split('_')[0]}_{pageCount + 1}";
                }
            }
            return $"{page.Name}_{2}";
        }

        public override void Reset()
        {
            // The source and target pages are left unchanged here; the next selection and the next
            // accepted hover overwrite them.
            foreach (var item in _dragSource)
            {
                item.IsSelectedForDrag = false;
            }
            _dragSource.Clear();

            if (_dropTarget != null)
            {
                _dropTarget.DropMethods = DropMethods.None;
                _dropTarget.SelectedDropMethod = SelectedDropMethod.None;
                _dropTarget = null;
            }

            _dragOverEffectResult = System.Windows.DragDropEffects.None;
            CanDragToFlipPage = false;
            DragDropMode = DragDropMode.None;
        }

        public void AppendDragSource(IPaginationItem item)
        {
            // Selecting an item that is already selected is ignored.
            if (_dragSource.Contains(item))
            {
                return;
            }
            // An item not found on any ordinary page is assigned to the favorite page.
            var parentPage = LocalPaginationService.Pages.FirstOrDefault(p => p.Items.Contains(item)) ??
                             LocalPaginationService.FavoritePage;

            if (parentPage == null)
            {
                return;
            }

            // A selection covers one page only, so picking an item on another page first drops the
            // earlier selection.
            if (_sourcePage != null && _sourcePage != parentPage)
            {
                Reset();
            }
            // At most five items can be selected; the sixth is rejected with a warning.
            if (_dragSource.Count == 5)
            {
                _notificationService.Publish("Maximum of 5 buttons may be selected.",
                    NotificationLevel.Warning);
                return;
            }
            _sourcePage = parentPage;
            item.IsSelectedForDrag = true;
            _dragSource.Add(item);
        }

        public void StartDrag(IPaginationItem item, IDragInfo dragInfo)
        {
            // Clears markers left on a target by an earlier drag.
            if (_dropTarget != null)
            {
                _dropTarget.DropMethods = DropMethods.None;
                _dropTarget.SelectedDropMethod = SelectedDropMethod.None;
                _dropTarget = null;
            }
            // Dragging an unselected item replaces the selection with that item alone; dragging a
            // selected item carries the whole selection.
            if (!item.IsSelectedForDrag)
            {
                foreach (var selectItem in _dragSource)
                {
                    selectItem.IsSelectedForDrag = false;
                }
                _dragSource.Clear();
                AppendDragSource(item);
            }

            dragInfo.Data = new DragDropData(_dragSource, LocalPaginationService);
            dragInfo.Effects = System.Windows.DragDropEffects.Move;
            DragDropMode = DragDropMode.Item;
            // Page flipping during the drag is allowed only when the service reports that pages
            // can move.
            CanDragToFlipPage = LocalPaginationService.CanMove();
        }

        public void RemoveDragSource(IPaginationItem item)
        {
            if (!_dragSource.Contains(item))
            {
                return;
            }
            item.IsSelectedForDrag = false;
            _dragSource.Remove(item);
        }

        public void DragOver(IPaginationItem item, IDropInfo dropInfo)
        {
            // DragOver fires many times over the same item, so returning the cached effect avoids
            // running the checks again and publishing the notifications again.
            if (_dropTarget == item)
            {
                dropInfo.Effects = _dragOverEffectResult;
                return;
            }

            if (_dropTarget != null)
            {
                _dropTarget.DropMethods = DropMethods.None;
                _dropTarget.SelectedDropMethod = SelectedDropMethod.None;
            }

            // The target is recorded even when it is rejected, so its cached None effect is reused
            // on later calls.
            _dropTarget = item;

            // Only item drags are accepted, and never onto one of the dragged items.
            if (!(dropInfo.Data is DragDropData dragDropData) ||
                dragDropData.DragDropMode != DragDropMode.Item ||
                _dragSource.Contains(item))
            {
                _dragOverEffectResult = System.Windows.DragDropEffects.None;
                dropInfo.Effects = _dragOverEffectResult;
                return;
            }

            _targetPage = LocalPaginationService.Pages.FirstOrDefault(p => p.Items.Contains(item)) ??
                          LocalPaginationService.FavoritePage;

            if (!_targetPage.IsFavorite)
            {
                // On an ordinary page an overflow creates a new page, which is refused once the
                // page count has reached the maximum.
                if (LocalPaginationService.Pages.Count() >= LocalPaginationService.ApplicationSizeService.MaximumPages && CanCauseOverflow(PaginationLayoutEditService))
                {
                    _notificationService.Publish(
                        "Cannot reorganize buttons. Maximum number of pages reached.",
                        NotificationLevel.Error);
                    _dragOverEffectResult = System.Windows.DragDropEffects.None;
                    dropInfo.Effects = _dragOverEffectResult;
                    return;                    
                }
            }
            else
            {
                var floatItemCount = _targetPage.Items.Count(p => p.IsFloat);
                if (CanCauseOverflow(PaginationLayoutEditService))
                {
                    _notificationService.Publish(
                        "Cant drop due to overflow may occur",
                        NotificationLevel.Error);
                    _dragOverEffectResult = System.Windows.DragDropEffects.None;
                    dropInfo.Effects = _dragOverEffectResult;
                    return;
                }

                // Moving items from an ordinary page into favorites uses up float slots, and at
                // least two must remain: 3 floats with 2 items dragged leaves 1, so the drop is
                // rejected.
                if (!_sourcePage.IsFavorite &&
                    (floatItemCount - _dragSource.Count) < 2)
                {
                    _notificationService.Publish(
                        "Minimum 2 Float buttons are required",
                        NotificationLevel.Error);
                    _dragOverEffectResult = System.Windows.DragDropEffects.None;
                    dropInfo.Effects = _dragOverEffectResult;
                    return;
                }
            }    

            if (_dragSource.Count > 1)
            {
                _dropTarget.SelectedDropMethod = SelectedDropMethod.Shift;
                _dropTarget.DropMethods = DropMethods.Shift;
            }
            else
            {
                _dropTarget.DropMethods = DropMethods.Shift;
                _dropTarget.SelectedDropMethod = dropInfo.DropPosition.X <= ((FrameworkElement)dropInfo.VisualTarget).ActualWidth / 2
                    ? SelectedDropMethod.Shift
                    : SelectedDropMethod.Shift;
            }
            _dragOverEffectResult = System.Windows.DragDropEffects.Move;
            dropInfo.Effects = _dragOverEffectResult;
        }

        /// <summary>
        /// Simulates removing the items from the source on copied lists, then reports whether the
        /// dragged items outnumber the free slots at or after the drop target. Free slots are float
        /// items on the favorite page and blank items elsewhere. Example: dropping 2 items at index
        /// 8 of a 12-slot page whose slots 8 to 11 hold one blank gives 2 &gt; 1, which is an
        /// overflow. When source and target are the same page both copies are one list, so the
        /// simulated source changes affect the count.
        /// </summary>
        private bool CanCauseOverflow(IPaginationLayoutEditService paginationLayoutEditService)
        {
            // Depends on DragOver having already set _targetPage and _dropTarget.
            var dropTargetIndex = _targetPage.Items.IndexOf(_dropTarget);

            var sourceItemsCopy = _sourcePage.Items.ToList();
            var destinationItemsCopy = _sourcePage == _targetPage ? sourceItemsCopy : _targetPage.Items.ToList();
            foreach (var paginationItem in _dragSource)
            {
                if (_sourcePage.IsFavorite && !_targetPage.IsFavorite)
                {
                    sourceItemsCopy[sourceItemsCopy.IndexOf(paginationItem)] = new FloatPaginationItem(paginationLayoutEditService);
                }
                else if(!_sourcePage.IsFavorite && _targetPage.IsFavorite)
                {
                    sourceItemsCopy.Remove(paginationItem);
                    sourceItemsCopy.Add(new BlankPaginationItem(paginationLayoutEditService));
                }
                else if(_sourcePage.IsFavorite && _targetPage.IsFavorite)
                {
                    sourceItemsCopy[sourceItemsCopy.IndexOf(paginationItem)] = new FloatPaginationItem(paginationLayoutEditService);
                }
                else if (_sourcePage == _targetPage)
                {
                    sourceItemsCopy[sourceItemsCopy.IndexOf(paginationItem)] = new FloatPaginationItem(paginationLayoutEditService);
                }
                else
                {
                    sourceItemsCopy.Remove(paginationItem);
                    sourceItemsCopy.Add(new BlankPaginationItem(paginationLayoutEditService));
                }
            }

            var freeSpacesBehindTarget = _targetPage.IsFavorite ? destinationItemsCopy.Skip(dropTargetIndex).Count(p => p.IsFloat) : destinationItemsCopy.Skip(dropTargetIndex).Count(p => p.IsBlank);
            return _dragSource.Count > freeSpacesBehindTarget;
        }
    }
}
