/*
 * Manages drag-and-drop of up to five pagination items from one source page onto an item of a
 * target page, including a favorite page that holds float slots. AppendDragSource,
 * RemoveDragSource and StartDrag build the selection in _dragSource and fix _sourcePage. DragOver
 * then picks _dropTarget and _targetPage, decides whether the drop is allowed and caches that
 * result. Drop relies on the state from both steps: it rewrites the pages, spills any excess items
 * onto a new page and returns the page list to display. Reset clears the selection and the drop
 * indicators after a drop or a cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GongSolutions.Wpf.DragDrop;


using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;

using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.Pagination
{
    /// <summary>
    /// Holds per-drag state in fields, so one instance serves one drag at a time.
    /// </summary>
    public class PaginationItemDragDropHandler : DragDropHandlerBase, IDragDropHandler<IDragDropPaginationItem>
    {
        #region Members
        /// <summary>
        /// Used to publish warnings and errors when a selection or drop is refused.
        /// </summary>
        private readonly INotificationService _notificationService;

        /// <summary>
        /// Item currently under the cursor. Its DropMethods and SelectedDropMethod are cleared
        /// whenever the target changes, so only one item shows drop indicators.
        /// </summary>
        private IDragDropPaginationItem _dropTarget;
        /// <summary>
        /// Selected items in the order they were added. Drop inserts them in this order.
        /// </summary>
        private readonly IList<IDragDropPaginationItem> _dragSource = new List<IDragDropPaginationItem>();
        /// <summary>
        /// Effect from the last full DragOver evaluation, replayed while the cursor stays on the
        /// same item.
        /// </summary>
        private DragDropEffects _dragOverEffectResult;

        /// <summary>
        /// Page the selection came from. AppendDragSource allows only one page, and DragOver and
        /// Drop read it.
        /// </summary>
        private IPage _sourcePage;
        /// <summary>
        /// Set only by DragOver for an acceptable item drag. Drop and CanCauseOverflow read it
        /// without a null check.
        /// </summary>
        private IPage _targetPage;
        #endregion

        #region Constructor
        public PaginationItemDragDropHandler(IPaginationService paginationService, INotificationService notificationService, IPaginationLayoutEditService paginationLayoutEditService)
            : base(paginationService, paginationLayoutEditService)
        {
            _notificationService = notificationService;
        }
        #endregion

        #region Drag Drop Handlers
        /// <summary>
        /// Handler called once dragging is cancelled (button released); resets the drag-drop handler
        /// </summary>
        public override void DragCancelled() => Reset();

        /// <summary>
        /// Handler called once a drop occurs on the target; performs the initial drag-drop management and
        /// notifies the system that a layout event has occurred
        /// </summary>
        public override DragDropResult Drop(IPaginationLayoutEditService paginationLayoutEditService)
        {
            // The position is taken before the source slots are replaced, so it reflects where the
            // cursor was when the drop happened.
            var targetDragSourceIndex = _targetPage.Items.IndexOf((IPaginationItem)_dropTarget);

            // Works on a copy of the page list, so the returned result can contain an inserted
            // overflow page.
            var pages = LocalPaginationService.Pages.ToList();
            // The page shown after the drop stays PageOne unless an overflow page is created after
            // the last displayed page.
            var displayedPage = LocalPaginationService.PageOne;

            foreach (var item in _dragSource)
            {
                // Each dragged item leaves a placeholder behind: a float slot on a favorite source
                // page, a blank slot otherwise.
                _sourcePage.Replace((IPaginationItem)item, _sourcePage.IsFavorite ? (IPaginationItem)new FloatPaginationItem(paginationLayoutEditService) : new BlankPaginationItem(paginationLayoutEditService));
            }

            // Normal pages grow and then spill their excess; the favorite page instead trades
            // float slots for the new items.
            if (_targetPage.IsFavorite == false)
            {
                // Needed so an overflow page can go directly after the target page.
                var targetPageIndex = pages.IndexOf(_targetPage);

                // Advancing the index after each insert keeps the dragged items in selection
                // order.
                foreach (var item in _dragSource)
                {
                    _targetPage.Items.Insert(targetDragSourceIndex, (IPaginationItem)item);
                    targetDragSourceIndex++;
                }

                // Collects items trimmed from the end of the page, in their original order.
                var overflowItems = new List<IPaginationItem>();

                // Example: a full page receives 2 items at index 3, giving SpacesPerPage + 2 items
                // and an index of 5. Each pass first drops a blank found at or after index 5, so
                // items before the insertion point keep their places.
                while (_targetPage.Items.Count > PaginationService.SpacesPerPage)
                {
                    // Blanks before the insertion point are not considered, so earlier slots are
                    // never shifted.
                    var blank = _targetPage.Items.Skip(targetDragSourceIndex).FirstOrDefault(i => i.IsBlank);
                    if (blank != null)
                    {
                        //First try to remove a blank slot to make room for the dragged items
                        _targetPage.Items.Remove(blank);
                    }
                    else
                    {
                        //If no blank can be removed, remove the final item
                        var last = _targetPage.Items.Last();
                        _targetPage.Items.Remove(last);
                        // Inserting at the front while taking from the end keeps the overflow
                        // items in page order.
                        overflowItems.Insert(0, last);
                    }
                }

                if (overflowItems.Any())
                {
                    // The new page gets the overflow items first, then blanks to fill it to
                    // SpacesPerPage.
                    var newPage = new Page(paginationLayoutEditService)
                    {
                        Name = CreatePageName(_targetPage)
                    };
                    
                    newPage.Items.AddRange(overflowItems.ToList());

                    for (var index = newPage.Items.Count; index < PaginationService.SpacesPerPage; index++)
                    {
                        newPage.Items.Add(new BlankPaginationItem(paginationLayoutEditService));
                    }
                    
                    //stuff it to the next page if overflow occured
                    pages.Insert(targetPageIndex + 1, newPage);

                    // When two or more pages are shown and the target is the last one shown, the
                    // second displayed page becomes the page to show.
                    if (LocalPaginationService.NumberOfPagesDisplayed >= 2 && _targetPage == LocalPaginationService.DisplayedPages.LastOrDefault())
                    {
                        displayedPage = LocalPaginationService.DisplayedPages[1];
                    }
                }
            }
            else
            {
                //Favorite Page target version...
                var floatItems = _targetPage.Items.Skip(targetDragSourceIndex).Where(p => p.IsFloat).ToList();

                // Each inserted item removes one float slot after the drop point, so the favorite
                // page keeps its size. DragOver refuses drops with more items than such floats,
                // which keeps floatItems[0] from running out.
                foreach (var item in _dragSource)
                {
                    _targetPage.Items.Insert(targetDragSourceIndex, (IPaginationItem)item);
                    targetDragSourceIndex++;

                    // A slot that is both float and blank is consumed first; otherwise the nearest
                    // float after the drop point is used.
                    var blankItem = floatItems.FirstOrDefault(i => i.IsBlank) ?? floatItems[0];
                    _targetPage.Items.Remove(blankItem);
                    floatItems.Remove(blankItem);
                }
                
            }
            
            // Clears the selection and indicators before returning; _sourcePage and _targetPage
            // stay set until the next drag overwrites them.
            Reset();

            return new DragDropResult(pages, displayedPage);
        }

        /// <summary>
        /// Example: for a page named "Tools", with "Tools" and "Tools_2" present, this returns
        /// "Tools_3"; with only "Tools" present, it returns "Tools_2". An empty name gives an empty
        /// name.
        /// </summary>
        private string CreatePageName(IPage page)
        {
            if (string.IsNullOrEmpty(page.Name))
            {
                return string.Empty;
            }

            // Matches by prefix, so any page whose name starts with the target's name is included
            // in the search.
            var pageNames = LocalPaginationService.Pages.Where(p => p.Name.StartsWith(page.Name)).Select(p => p.Name).ToList();
            if (pageNames.Count > 0)
            {
                var lastName = pageNames.OrderBy(p => p).Last();
                // Only the text between the first and second underscore is parsed as the counter.
                if (lastName.Contains("_") && int.TryParse(lastName.Split('_')[1], out int index))
                {
                    return $"{lastName.Split('_')[0]}_{index + 1}"; 
                }
            }

            return $"{page.Name}_{2}";
        }


        /// <summary>
        /// Safe to call when nothing is selected; it also runs on DragCancelled and when the
        /// selection switches pages.
        /// </summary>
        public override void Reset()
        {
            //Take everything out of drag mode...
            foreach (var dragItem in _dragSource)
            { 
                dragItem.IsSelectedForDrag = false;
            }

            // The flags are cleared first so no item stays marked as selected after the list is
            // emptied.
            _dragSource.Clear();
            if (_dropTarget != null)
            {
                _dropTarget.DropMethods = DropMethods.None;
                _dropTarget.SelectedDropMethod = SelectedDropMethod.None;
                _dropTarget = null;
            }

            _dragOverEffectResult = DragDropEffects.None;
            CanDragToFlipPage = false;
            DragDropMode = DragDropMode.None;
        }

        /// <summary>
        /// Adding an item already in the selection does nothing. Items not found on any page are
        /// attributed to the favorite page.
        /// </summary>
        public void AppendDragSource(IDragDropPaginationItem item)
        {
            if (_dragSource.Contains(item) == false)
            {
                //Caclulate sourcePage, force it to be the same page as we drag subsequent items...
                var sourcePage = LocalPaginationService.Pages.FirstOrDefault(p => p.Items.Contains((IPaginationItem)item)) ?? LocalPaginationService.FavoritePage;

                // Only possible when the item is on no page and there is no favorite page.
                if (sourcePage == null)
                {
                    return;
                }

                //Can only select from one page...
                if (_sourcePage != null && _sourcePage != sourcePage)
                {
                    // Picking from a different page discards the previous selection, so the
                    // five-item limit below applies to the new page alone.
                    Reset();
                }

                // Refuses a sixth item. The earlier selection stays intact.
                if(_dragSource.Count >=5)
                {
                    _notificationService.Publish("Maximum of 5 buttons may be selected.", NotificationLevel.Warning);
                    return;
                }
                _sourcePage = sourcePage;
                item.IsSelectedForDrag = true;
                _dragSource.Add(item);
            }
        }

        /// <summary>
        /// Dragging an unselected item replaces the selection with that item alone; dragging a
        /// selected item carries the whole multi-selection.
        /// </summary>
        public void StartDrag(IDragDropPaginationItem item, IDragInfo dragInfo)
        {
            //Drag initiatied; reset any current multiple selections
            if (_dropTarget != null)
            {
                _dropTarget.DropMethods = DropMethods.None;
                _dropTarget.SelectedDropMethod = SelectedDropMethod.None;
                _dropTarget = null;
            }

            //Item is an additional item
            if (item.IsSelectedForDrag == false)
            {
                // Deselects the old items explicitly; clearing the list alone would leave their
                // flags set.
                foreach (var dragItem in _dragSource)
                { 
                    dragItem.IsSelectedForDrag = false;
                }
                _dragSource.Clear();
                AppendDragSource(item);
            }

            // The drag payload wraps the selection list, and DragOver checks the payload's mode
            // before accepting a drop.
            dragInfo.Data = new DragDropData(_dragSource, LocalPaginationService);
            dragInfo.Effects = DragDropEffects.Move;
            DragDropMode = DragDropMode.Item;

            // Page flipping during the drag is allowed only when the pagination service reports it
            // can move.
            CanDragToFlipPage = LocalPaginationService.CanMove();
        }

        /// <summary>
        /// Deselecting the last item leaves _sourcePage as it was; AppendDragSource compares
        /// against it on the next pick.
        /// </summary>
        public void RemoveDragSource(IDragDropPaginationItem item)
        {
            if (_dragSource.Contains(item))
            {
                item.IsSelectedForDrag = false;
                _dragSource.Remove(item);
            }
        }

        /// <summary>
        /// Sets _targetPage and the drop indicators, and returns None for anything except an item
        /// drag onto an unselected item.
        /// </summary>
        public void DragOver(IDragDropPaginationItem item, IDropInfo dropInfo)
        {
            // A refusal is cached too, so the error notification is not repeated while the cursor
            // rests on the same item.
            if (_dropTarget == item)
            {
                //Some drop events fire multiple times, dont need to re-do all calculations
                dropInfo.Effects = _dragOverEffectResult;
                return;
            }

            if (_dropTarget != null)
            {
                _dropTarget.DropMethods = DropMethods.None;
                _dropTarget.SelectedDropMethod = SelectedDropMethod.None;
            }

            // The item is recorded even when refused below, which is what lets the cached effect
            // short-circuit the next event.
            _dropTarget = item;

            if (dropInfo.Data is DragDropData paginationDragData && paginationDragData.DragDropMode == DragDropMode.Item && _dragSource.Contains(item) == false)
            {
                // Items on no page belong to the favorite page, the same rule AppendDragSource
                // uses for sources.
                _targetPage = LocalPaginationService.Pages.FirstOrDefault(p => p.Items.Contains((IPaginationItem)item)) ?? LocalPaginationService.FavoritePage;
                if (_targetPage.IsFavorite == false)
                {
                    var paginationService = LocalPaginationService as PaginationService;
                    // Overflow is allowed on a normal page only while another page can still be
                    // created for it.
                    if (LocalPaginationService.Pages.Count() >= paginationService.ApplicationSizeService.MaximumPages && CanCauseOverflow(PaginationLayoutEditService))
                    {
                        _notificationService.Publish("Cannot reorganize buttons. Maximum number of pages reached.", NotificationLevel.Error);
                        _dragOverEffectResult = DragDropEffects.None;
                        dropInfo.Effects = _dragOverEffectResult;
                        return; //Cant Overflow to another page; please flip them the switch
                    }
                }
                else
                {
                    //Can't drag to favorite as well so only 1 Blank
                    var currentNumberOfFloat = _targetPage.Items.Count(p => p.IsFloat);
                    // A favorite page cannot spill to a new page, so any overflow refuses the
                    // drop.
                    if(CanCauseOverflow(PaginationLayoutEditService))
                    {
                        _notificationService.Publish("Cant drop due to overflow may occur", NotificationLevel.Error);
                        _dragOverEffectResult = DragDropEffects.None;
                        dropInfo.Effects = _dragOverEffectResult;
                        return;

                    }
                    else if(_sourcePage.IsFavorite == false  && (currentNumberOfFloat - _dragSource.Count ) < 2)
                    {
                        // Moving items from a normal page onto the favorite page must leave at
                        // least two float slots. Example: with 3 floats, dragging 2 leaves 1 and
                        // is refused.
                        _notificationService.Publish("Minimum 2 Float buttons are required", NotificationLevel.Error);
                        _dragOverEffectResult = DragDropEffects.None;
                        dropInfo.Effects = _dragOverEffectResult;
                        return;


                    }

                }

                
                // A multi-item drag always uses Shift on the target.
                if (_dragSource.Count > 1)
                {
                    //Multiple component drag; all get appended
                    _dropTarget.SelectedDropMethod = SelectedDropMethod.Shift;
                    _dropTarget.DropMethods = DropMethods.Shift;
                }
                else
                {
                    //Single component drag
                    _dropTarget.DropMethods = DropMethods.Shift;
                    _dropTarget.SelectedDropMethod = dropInfo.DropPosition.X <= ((FrameworkElement)dropInfo.VisualTarget).ActualWidth / 2 ? SelectedDropMethod.Shift : SelectedDropMethod.Shift;
                }

                // Move is both reported and cached, so repeated events on this item return it
                // without recalculating.
                _dragOverEffectResult = DragDropEffects.Move;
                dropInfo.Effects = _dragOverEffectResult;
            }
            else
            {
                // Covers foreign drag data, a non-item drag mode, and hovering over one of the
                // dragged items.
                _dragOverEffectResult = DragDropEffects.None;
                dropInfo.Effects = _dragOverEffectResult;
            }
        }


        #endregion
        /// <summary>
        /// Calculate if we can overflow the page
        /// </summary>
        /// <returns>True if it will not fit Else False </returns>
        private bool CanCauseOverflow(IPaginationLayoutEditService paginationLayoutEditService)
        {
            // Returns true when the dragged items outnumber the free slots from the drop point to
            // the end of the target page. Example: drop at index 4 with blanks at 6 and 9 gives 2
            // free slots, so dragging 3 returns true.
            var blankIndex = _targetPage.Items.IndexOf((IPaginationItem)_dropTarget);

            // List copies of the items
            var targetItemsList = _sourcePage.Items.ToList();
            // When source and target are the same page this is the same list, so the placeholder
            // swaps below are counted as free slots.
            var tempTargetItems = _sourcePage == _targetPage ? targetItemsList : _targetPage.Items.ToList();

            // replace the items to blank items
            foreach (var item in _dragSource)
            {
                // Models the placeholder each source combination leaves: float slots where the
                // source page is favorite or the same page, and blanks appended at the end
                // otherwise.
                if (_sourcePage.IsFavorite && !_targetPage.IsFavorite)
                {
                    targetItemsList[targetItemsList.IndexOf((IPaginationItem)item)] = new FloatPaginationItem(paginationLayoutEditService);
                }
                else if (!_sourcePage.IsFavorite && _targetPage.IsFavorite)
                {
                    targetItemsList.Remove((IPaginationItem)item);
                    targetItemsList.Add(new BlankPaginationItem(paginationLayoutEditService));
                }
                else if (_sourcePage.IsFavorite && _targetPage.IsFavorite)
                {
                    targetItemsList[targetItemsList.IndexOf((IPaginationItem)item)] = new FloatPaginationItem(paginationLayoutEditService);
                }
                else if (_sourcePage == _targetPage)
                {
                    targetItemsList[targetItemsList.IndexOf((IPaginationItem)item)] = new FloatPaginationItem(paginationLayoutEditService);
                }
                else
                {
                    targetItemsList.Remove((IPaginationItem)item);
                    targetItemsList.Add(new BlankPaginationItem(paginationLayoutEditService));
                }
            }


            // A normal target counts blanks, a favorite target counts floats, each from the drop
            // position onward.
            var maxItems = _targetPage.IsFavorite == false ? tempTargetItems.Skip(blankIndex).Count(p => p.IsBlank == true) : tempTargetItems.Skip(blankIndex).Count(p => p.IsFloat == true);
            return _dragSource.Count > maxItems;
        }
    }
}
