/*
 * Keeps a list of activity items and places each one into blank float slots of two slot
 * collections: the current favorite page and the pagination service's compact list. An item gets a
 * slot only while it is not already visible on screen. In page mode, visibility comes from the
 * list of visible items that callers supply; in compact mode, the item's row is computed against a
 * stored scroll viewport. Whenever an item is added or removed, becomes visible, or a new page is
 * set, slots holding visible items are blanked and AutoAssignAll refills the blank float slots.
 * Init must run before any method that touches the pagination service or writes a slot.
 */
using GongSolutions.Wpf.DragDrop;
using Prism.Mvvm;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Contracts.Pagination;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuabeVia.Components.Pagination
{
  public class PaginationFloatManager : IPaginationFloatManager
  {
    private readonly IDispatcherProvider _dispatcherProvider;
    private readonly ICloudHubService _cloudHubService;
    private readonly INotificationService _notificationService;
    /// <summary>
    /// Float items are kept in insertion order, and auto-assignment picks the earliest eligible
    /// entry, so items added first get slots first.
    /// </summary>
    private readonly IList<IDialPadItem> _floatItems = new List<IDialPadItem>();
    private ObservableCollection<IDialPadItem> _compactFloatItems = new ObservableCollection<IDialPadItem>();
    private IPage _favoritePage;
    private List<IDialPadItem> _visibleItems;
    private IPaginationLayoutEditService _layoutEditService;
    private IPaginationService _paginationService;
    /// <summary>
    /// Viewport geometry is stored by SetViewPortForCompact and read by IsInCompactViewport; it
    /// stays zero until that call.
    /// </summary>
    private double _viewportWidth;
    private double _viewportHeight;
    private double _verticalOffset;
    private Func<IDialPadItem, bool> _isInPageModeViewPort;
    private Func<IDialPadItem, bool> _isInCompactModeViewPort;

    public PaginationFloatManager(
      IDispatcherProvider dispatcherProvider, 
      ICloudHubService cloudHubService,
      INotificationService notificationService)
    {
      _dispatcherProvider = dispatcherProvider;
      _cloudHubService = cloudHubService;
      _notificationService = notificationService;
      _visibleItems = new List<IDialPadItem>();
      // The lambda reads the _visibleItems field on every call, so later reassignments in
      // SetFavoritePage and SetVisibleItems take effect without rebuilding it.
      _isInPageModeViewPort = i => _visibleItems.Contains(i);
      _isInCompactModeViewPort = (i => IsInCompactViewport(i));
    }

    public void Init(IPaginationLayoutEditService layoutEditService, IPaginationService paginationService)
    {
      _layoutEditService = layoutEditService;
      _paginationService = paginationService;
    }

    /// <summary>
    /// When the page changes, float slots on the old page whose items are now visible are blanked.
    /// Float items that are not visible are carried over into blank float slots of the new page
    /// before the rest are filled. Passing the same page only refreshes visibility through
    /// SetVisibleItems.
    /// </summary>
    public void SetFavoritePage(IList<IDialPadItem> items, IPage page)
    {
      if(_favoritePage != page)
      {
        _visibleItems = items.ToList();
        IList<IDialPadItem> remainingItems = new List<IDialPadItem>();
        if (_favoritePage != null)
        {
          var previousList = _favoritePage.Items.Where(i => i.IsFloat && !i.IsBlank)?.ToList();
          foreach(var pagiItem in previousList)
          {
            if(_visibleItems.Contains(pagiItem.Item))
            {
              this.ReplaceItem(_favoritePage.Items, pagiItem, BlankDialPadItem.Instance);
            }
            else
            {
              remainingItems.Add(pagiItem.Item);
            }
          }
        }
        _favoritePage = page;
        foreach(var floatItem in remainingItems)
        {
          // The as cast yields null for items that are not activity items, and
          // TryAddItemToFloatPosition skips nulls.
          this.TryAddItemToFloatPosition(_favoritePage.Items, floatItem as IActivityDialPadItem, _isInPageModeViewPort);
        }

        this.AutoAssignAll(_favoritePage.Items, _isInPageModeViewPort);

        return;
      }

      this.SetVisibleItems(items);
    }

    /// <summary>
    /// Reports the change to the cloud hub service at once, but updates the float list and slots
    /// later on the dispatcher thread via BeginInvoke, so callers return before the slots change.
    /// </summary>
    public void SetItem(IActivityDialPadItem item, bool isInActivitiesLit)
    {
      _cloudHubService.UpdateActivityItem(item, isInActivitiesLit);

      _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
      {
        if (isInActivitiesLit && !_floatItems.Contains(item))
        {
          _floatItems.Add(item);

          this.TryAddItemToFloatPosition(_favoritePage?.Items, item, _isInPageModeViewPort);
          // Each collection is tried independently with its own visibility check, so an item may
          // get a slot in one and not the other.
          this.TryAddItemToFloatPosition(_paginationService.Items, item, _isInCompactModeViewPort);
        }
        else if (!isInActivitiesLit && _floatItems.Contains(item))
        {
          _floatItems.Remove(item);

          // Only a slot freed by this removal is refilled, with one other eligible float item; a
          // null favorite page yields false and no refill.
          var isFavoriteAssigned = this.TryRemoveItemFromFloatPosition(_favoritePage?.Items, item);
          if(isFavoriteAssigned)
          {
            this.TryAutoAssignAnotherFloatItem(_favoritePage.Items, _isInPageModeViewPort);
          }

          var isCompactAssigned = this.TryRemoveItemFromFloatPosition(_paginationService.Items, item);
          if(isCompactAssigned)
          {
            this.TryAutoAssignAnotherFloatItem(_paginationService.Items, _isInCompactModeViewPort);
          }
        }
      }));
    }

    public void SetVisibleItems(IList<IDialPadItem> items)
    {
      _visibleItems = items.ToList();

      if(_favoritePage == null)
      {
        return;
      }

      // Item references are snapshotted into a list first, because blanking a slot writes into the
      // collection being scanned, which would break a live enumeration.
      var floatToFavoritePageItems = _favoritePage.Items.Where(i => i.IsFloat && !i.IsBlank).Select(i => i.Item).ToList();
      foreach(var floatItem in floatToFavoritePageItems)
      {
        if(_visibleItems.Contains(floatItem))
        {
          this.TryRemoveItemFromFloatPosition(_favoritePage.Items, floatItem as IActivityDialPadItem);
        }
      }

      // Runs after the removals so the slots they freed can be refilled with float items that are
      // not visible.
      this.AutoAssignAll(_favoritePage.Items, _isInPageModeViewPort);
    }

    public bool IsOnFavorites(IDialPadItem item)
    {
      // Matches any slot, float or not, using object.Equals rather than the reference check in
      // FindMappedPosition.
      return _favoritePage?.Items.Any(i => object.Equals(i.Item, item)) ?? false;
    }

    /// <summary>
    /// Drops the float list and page reference without blanking any slot; RemoveFloatAndClear
    /// blanks the slots first.
    /// </summary>
    public void Clear()
    {
      _floatItems.Clear();
      _compactFloatItems.Clear();
      _favoritePage = null;
    }

    private void AutoAssignAll(ObservableCollection<IPaginationItem> items, Func<IDialPadItem, bool> viewPortChecker)
    {
      // Each successful call fills one blank float slot with an item not yet mapped, so the loop
      // ends once no blank float slot or no eligible item remains.
      while (true == this.TryAutoAssignAnotherFloatItem(items, viewPortChecker)) {}
    }

    /// <summary>
    /// Takes the first blank float slot and the first float item that is outside the viewport and
    /// not already in a float slot of this collection. Returns false without change when either is
    /// missing.
    /// </summary>
    private bool TryAutoAssignAnotherFloatItem(ObservableCollection<IPaginationItem> items, Func<IDialPadItem, bool> viewPortChecker)
    {
      var position = this.FindNextAvailablePosition(items);
      if (position != null)
      {
        var item = _floatItems.FirstOrDefault(i =>
          false == viewPortChecker(i) &&  
          null == this.FindMappedPosition(items, i));

        if (item != null)
        {
          this.ReplaceItem(items, position, item);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Blanks the first float slot holding this item by reference and reports whether one was
    /// found; a null collection returns false.
    /// </summary>
    private bool TryRemoveItemFromFloatPosition(ObservableCollection<IPaginationItem> items, IActivityDialPadItem item)
    {
      if (items == null)
      {
        return false;
      }

      var position = this.FindMappedPosition(items, item);

      if (position != null)
      {
        this.ReplaceItem(items, position, BlankDialPadItem.Instance);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Does nothing for a null item or collection, a visible item, an item that cannot be added
    /// into activity, or one already in a float slot. With no blank float slot left, the item stays
    /// only in _floatItems until auto-assignment places it.
    /// </summary>
    private void TryAddItemToFloatPosition(ObservableCollection<IPaginationItem> items, IActivityDialPadItem item, Func<IDialPadItem, bool> viewPortChecker)
    {
      if (item == null || items == null)
      {
        return;
      }

      if (viewPortChecker(item) || !item.CanAddIntoActivity || null != this.FindMappedPosition(items, item))
      {
        return;
      }

      var position = this.FindNextAvailablePosition(items);
      if (position != null)
      {
        this.ReplaceItem(items, position, item);
      }
    }

    private IPaginationItem FindNextAvailablePosition(ObservableCollection<IPaginationItem> items)
    {
      return items.FirstOrDefault(i => i.IsFloat && i.IsBlank);
    }

    private IPaginationItem FindMappedPosition(ObservableCollection<IPaginationItem> items, IDialPadItem item)
    {
      return items.FirstOrDefault(i => i.IsFloat && i.Item == item);
    }

    /// <summary>
    /// Writes a fresh FloatPaginationItem at the slot's index, so the ObservableCollection raises a
    /// Replace change. The slot must belong to items, since IndexOf returns -1 otherwise and the
    /// indexer throws.
    /// </summary>
    private void ReplaceItem(ObservableCollection<IPaginationItem> items, IPaginationItem paginationItem, IDialPadItem contentItem)
    {
      var index = items.IndexOf(paginationItem);
      items[index] = new FloatPaginationItem(_layoutEditService)
      {
        Item = contentItem
      };
    }

    /// <summary>
    /// Blanks every slot holding a float item in both collections, then empties the float list; the
    /// favorite page may be null, but the pagination service must already be set by Init.
    /// </summary>
    public void RemoveFloatAndClear()
    {
      foreach (var item in _floatItems)
      {
        this.TryRemoveItemFromFloatPosition(_favoritePage?.Items, item as IActivityDialPadItem);
        this.TryRemoveItemFromFloatPosition(_paginationService.Items, item as IActivityDialPadItem);
      }
      _floatItems.Clear();
      _compactFloatItems.Clear();
    }

    /// <summary>
    /// Stores the scroll viewport for IsInCompactViewport, then blanks compact float slots whose
    /// item is now on screen and refills blank slots with off-screen float items.
    /// </summary>
    public void SetViewPortForCompact(double viewportWidth, double viewportHeight, double verticalOffset)
    {
      _viewportWidth = viewportWidth;
      _viewportHeight = viewportHeight;
      _verticalOffset = verticalOffset;

      if(_paginationService.Items == null)
      {
        return;
      }

      var floatItems = _paginationService.Items.Where(i => i.IsFloat && !i.IsBlank).Select(i => i.Item).ToList();
      foreach (var floatItem in floatItems)
      {
        if (_isInCompactModeViewPort(floatItem))
        {
          this.TryRemoveItemFromFloatPosition(_paginationService.Items, floatItem as IActivityDialPadItem);
        }
      }

      this.AutoAssignAll(_paginationService.Items, _isInCompactModeViewPort);
    }

    /// <summary>
    /// Requires the pagination service to be a PaginationService, whose size service supplies the
    /// cell size. A cell is the button min width plus left and right margins wide, and the button
    /// height plus top and bottom margins tall. The slot index divided by cells per row, floored,
    /// gives the row. Example: a width of 100+5+5=110 in a 450 viewport gives 4 cells per row, so
    /// index 9 is row 2. With a height of 40+5+5=50, that row spans 100 to 150, so an offset of 80
    /// and a height of 100 (80 to 180) count it visible.
    /// </summary>
    public bool IsInCompactViewport(IDialPadItem item)
    {
      IPaginationService service = _paginationService as PaginationService; 
      Windows.Foundation.Size unitSize = new Windows.Foundation.Size(
                        ((PaginationService)service).ApplicationSizeService.ButtonMinWidth + ((PaginationService)service).ApplicationSizeService.ButtonMargin.Left + ((PaginationService)service).ApplicationSizeService.ButtonMargin.Right,
                        ((PaginationService)service).ApplicationSizeService.ButtonHeight + ((PaginationService)service).ApplicationSizeService.ButtonMargin.Top + ((PaginationService)service).ApplicationSizeService.ButtonMargin.Bottom);
      double rowUnitCount = Math.Floor(_viewportWidth / unitSize.Width);

      var floatItem = _paginationService.Items.FirstOrDefault(p => p.Item == item);
      if (floatItem != null)
      {
        var top = Math.Floor(((double)_paginationService.Items.IndexOf(floatItem)) / rowUnitCount) * unitSize.Height;
        var bottom = top + unitSize.Height;
        var vo = _verticalOffset;
        var vp = vo + _viewportHeight;
        // A row counts as visible when its top or bottom edge falls strictly inside the viewport
        // range.
        return ((vo < bottom && vp > bottom) || (vo < top && vp > top));
      }

      // An item with no slot in the compact list counts as not visible.
      return false;
    }
  }
}
