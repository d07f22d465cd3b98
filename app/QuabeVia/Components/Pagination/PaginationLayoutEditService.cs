/*
 * Runs the edit mode of a paged button layout. Turning edit mode on takes a JSON snapshot of every
 * page, and each later edit (rename, add or delete a page, drop, new button, delete a selection)
 * pushes another JSON snapshot onto the undo list and sends the changed page list back through the
 * pagination service's UpdatePages. Leaving edit mode compares the first snapshot with the live
 * layout to find deleted connections and removed or added CDT extension appearances, asks for
 * confirmation when something is deleted, saves, then unsubscribes or subscribes those
 * connections. Init must run before the other members, because most of them read the pagination
 * service and the drag handlers that Init creates. Drag events go to a page handler or an item
 * handler, chosen by the runtime type of the dragged object.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.AutoComplete;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Events;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using C9CallTypes.AudioBroadcast;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Community.Pagination.Adapters;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using QuabeVia.Components.Pbx;
using QuabeVia.Components.RequestInvitation;
using GongSolutions.Wpf.DragDrop;
using Newtonsoft.Json;
using NLog;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;
using C9CallTypes.TvAudio.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using IPbxExtensionAppearanceViewModel = C9CallTypes.Pbx.Contracts.IPbxExtensionAppearanceViewModel;
using IAutoCompletable = DrameNix.Common.Controls.AutoComplete.IAutoCompletable;

#nullable disable
namespace QuabeVia.Components.Pagination
{
  /// <summary>
  /// Bound views follow the editing state through the property change notifications that
  /// BindableBase raises from each SetProperty call below.
  /// </summary>
  public class PaginationLayoutEditService : BindableBase, IPaginationLayoutEditService
  {
    private readonly ILogService _logService;
    private readonly IPbxManager _pbxManager;
    private readonly INotificationService _notificationService;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IDialogService _dialogService;
    private readonly ICdtManager _cdtManager;
    private readonly IDynamicIntercomService _dynamicIntercomService;
    private readonly IUIClickModeService _uiClickModeService;
    private readonly IButtonBoardService _buttonBoardService;
    /// <summary>
    /// This is resolved from the container on first use in DeleteConnectionsAsync, so building this
    /// service does not resolve the button connection manager.
    /// </summary>
    private readonly Lazy<IButtonConnectionManager> _buttonConnectionManager;
    /// <summary>
    /// This is the slot chosen through SetCurrentItem. CreateNewButton inserts at this item's index
    /// on whichever page holds it, and entering edit mode clears it.
    /// </summary>
    private IPaginationItem _currentItem;
    /// <summary>
    /// This is the entry picked in the autocomplete list. Setting it to a non-null value
    /// immediately places a button at _currentItem.
    /// </summary>
    private IPaginationItemAdapter _selectedAutoCompletableItem;
    /// <summary>
    /// This is set once by the first Init call and never replaced, even when Init is later called
    /// with another service.
    /// </summary>
    private IPaginationService _paginationService;
    /// <summary>
    /// This holds one adapter per connection, with line appearances of one extension collapsed into
    /// a single entry. LoadPageData rebuilds it.
    /// </summary>
    private ObservableCollection<IPaginationItemAdapter> _allPaginationItems;
    private string _editingTitle;
    private int _selectedButtons;
    private bool _isEditing;
    private IPage _editingPage;
    private IDragDropHandler _handler;
    /// <summary>
    /// The page handler and the item handler are created together in Init. Handler always points at
    /// one of them, or at another handler assigned from outside.
    /// </summary>
    private PageDragDropHandler _pageHandler;
    private PaginationItemDragDropHandler _itemHandler;
    /// <summary>
    /// The constructor assigns this, so it refers to the last instance built.
    /// </summary>
    public static PaginationLayoutEditService Instance;
    private bool _isEditingMode;
    /// <summary>
    /// This is a list of JSON snapshots, one per edit. Undo only looks at the last entry, and the
    /// list is cleared whenever IsEditingMode changes value.
    /// </summary>
    private ObservableCollection<IUndoRedo> _undoRedos;
    /// <summary>
    /// This is the layout snapshot taken when edit mode turns on, and it is emptied when edit mode
    /// turns off. Cancel restores from it, and exit compares against it.
    /// </summary>
    private string _originalJson;
    private ObservableCollection<IConnectionPage> _cdtLineAppearancePages;
    private IConnectionPage _selectedCdtAppearancePage;
    private ICdtExtensionViewModel _currentExtension;
    private string _currentExtensionNumber;
    private bool _isCdtLineAppearanceMode;
    private CdtAppearancePageSelectionMode _cdtAppearancePageSelectionMode;
    /// <summary>
    /// This becomes true only when the favorite page has more than two float buttons, as computed
    /// in Refresh.
    /// </summary>
    private bool _addNewButtonEnabled;
    /// <summary>
    /// This is the item whose appearance-selection menu was last shown. It is kept so the menu can
    /// be hidden again without searching the pages.
    /// </summary>
    private IPaginationItem _cdtAppearanceMenuItem;
    private int _numberOfDeletableSelectedItems;

    public PaginationLayoutEditService(
      ILogService logService,
      IPbxManager pbxManager,
      INotificationService notificationService,
      IDialogService dialogService,
      IUserPreferenceCacheService userPreferenceCacheService,
      IUserInfoCacheService userInfoCacheService,
      ICdtManager cdtManager,
      IDynamicIntercomService dynamicIntercomService,
      IUIClickModeService uiClickModeService,
      IButtonBoardService buttonBoardService,
      IContainerProvider container)
    {
      this._logService = logService;
      this._cdtManager = cdtManager;
      this._dialogService = dialogService;
      this._userInfoCacheService = userInfoCacheService;
      this._userPreferenceCacheService = userPreferenceCacheService;
      this._pbxManager = pbxManager;
      this._notificationService = notificationService;
      this._dynamicIntercomService = dynamicIntercomService;
      this._uiClickModeService = uiClickModeService;
      this._buttonBoardService = buttonBoardService;
      // Each command forwards to one private method. CompleteEditingCommand expects its parameter
      // to be a boxed bool.
      this.StartEditCommand = (ICommand) new DelegateCommand<IPage>(new Action<IPage>(this.StartEdit));
      this.CompleteEditingCommand = (ICommand) new DelegateCommand<object>(new Action<object>(this.CompleteEditing));
      this.EnterEditModeCommand = (ICommand) new DelegateCommand((Action) (() => this.SetEditMode(true)));
      this.UndoCommand = (ICommand) new DelegateCommand(new Action(this.Undo));
      this.ExitEditModeCommand = (ICommand) new DelegateCommand(new Action(this.ExitEditMode));
      this.CancelEditModeCommand = (ICommand) new DelegateCommand(new Action(this.CancelEditModel));
      this.AddPageCommand = (ICommand) new DelegateCommand(new Action(this.AddPage));
      this.DeletePageCommand = (ICommand) new DelegateCommand<IPage>(new Action<IPage>(this.DeletePage));
      this.DeleteSelectedCommand = (ICommand) new DelegateCommand(new Action(this.DeletedSelected));
      this.CdtLineAppearanceRemoveCommand = (ICommand) new DelegateCommand<IPaginationItem>(new Action<IPaginationItem>(this.RemoveCdtLineAppearance));
      // The delegate captures the container, so resolution is deferred until Value is first read.
      this._buttonConnectionManager = new Lazy<IButtonConnectionManager>((Func<IButtonConnectionManager>) (() => container.Resolve<IButtonConnectionManager>()));
      // A later construction overwrites this static reference.
      PaginationLayoutEditService.Instance = this;
    }

    /// <summary>
    /// Init replaces this collection, and the IsEditingMode setter clears it through the backing
    /// field, so the setter must not run before Init.
    /// </summary>
    public ObservableCollection<IUndoRedo> UndoRedos
    {
      get => this._undoRedos;
      set => this.SetProperty<ObservableCollection<IUndoRedo>>(ref this._undoRedos, value, nameof (UndoRedos));
    }

    public ICommand StartEditCommand { get; }

    /// <summary>
    /// The name is copied into EditingTitle so a cancelled rename leaves the page untouched.
    /// </summary>
    private void StartEdit(IPage page)
    {
      this.EditingTitle = page.Name;
      this.EditingPage = page;
      this.IsEditing = true;
    }

    public ICommand CompleteEditingCommand { get; }

    /// <summary>
    /// The cast throws for a null or non-bool parameter. True commits the edited title and false
    /// discards it.
    /// </summary>
    private void CompleteEditing(object obj)
    {
      bool commitName = (bool) obj;
      if (commitName)
      {
        this.EditingPage.Name = this.EditingTitle;
      }
      // The rename state is cleared in both cases, before any push to the service.
      this.IsEditing = false;
      this.EditingPage = (IPage) null;
      this.EditingTitle = string.Empty;
      // Only a committed rename is sent to the service and recorded.
      if (!commitName)
        return;
      // A copy of the page list is passed with a null page one, so only names change. The undo
      // step is added after this call, so that snapshot already holds the new name.
      this._paginationService.UpdatePages((IList<IPage>) this._paginationService.Pages.ToList<IPage>(), (IPage) null, this._paginationService.FavoritePage);
      this.AddUndoStep();
    }

    public ICommand EnterEditModeCommand { get; }

    public ICommand ExitEditModeCommand { get; }

    public ICommand CancelEditModeCommand { get; }

    public ICommand AddPageCommand { get; }

    public ICommand DeletePageCommand { get; }

    public ICommand UndoCommand { get; }

    public ICommand DeleteSelectedCommand { get; }

    public ICommand CdtLineAppearanceRemoveCommand { get; }

    /// <summary>
    /// LoadPageData sets this. The setter is private, so bound views can only observe the list.
    /// </summary>
    public ObservableCollection<IPaginationItemAdapter> AllPaginationItems
    {
      get => this._allPaginationItems;
      private set => this.SetProperty<ObservableCollection<IPaginationItemAdapter>>(ref this._allPaginationItems, value, nameof (AllPaginationItems));
    }

    public IPage EditingPage
    {
      get => this._editingPage;
      set => this.SetProperty<IPage>(ref this._editingPage, value, nameof (EditingPage));
    }

    public bool IsEditingMode
    {
      get => this._isEditingMode;
      private set
      {
        // The side effects below run only when the value really changes, so setting the same value
        // twice does nothing more.
        if (!this.SetProperty<bool>(ref this._isEditingMode, value, nameof (IsEditingMode)))
          return;
        // Turning edit mode on captures the layout before any edit, and turning it off empties the
        // snapshot.
        this._originalJson = value ? this.SerializePages() : string.Empty;
        // The undo list is emptied on every real change of mode. It must already exist, which Init
        // ensures.
        this._undoRedos.Clear();
        if (!this._isEditingMode)
        {
          // Leaving edit mode cancels any drag in progress and turns off CDT appearance mode.
          this.DragCancelled();
          this.IsCdtLineAppearanceMode = false;
        }
        else
        {
          // Entering edit mode clears the chosen extension and slot, then recomputes button and
          // page-picker state.
          this.CurrentExtension = (ICdtExtensionViewModel) null;
          this._currentItem = (IPaginationItem) null;
          this.Refresh();
        }
        // In both directions, any open appearance menu is hidden.
        this.ClearCdtAppearanceMenu();
      }
    }

    public bool IsCdtLineAppearanceMode
    {
      get => this._isCdtLineAppearanceMode;
      set
      {
        this.SetProperty<bool>(ref this._isCdtLineAppearanceMode, value, nameof (IsCdtLineAppearanceMode));
        // CurrentExtensionNumber is re-announced on every set, even when the mode value stays the
        // same.
        this.RaisePropertyChanged("CurrentExtensionNumber");
      }
    }

    public ObservableCollection<IConnectionPage> CdtLineAppearancePages
    {
      get => this._cdtLineAppearancePages;
      // SetupCdtLineAppearancePages replaces this list on every Refresh, and the list's first
      // entry is always the placeholder.
      set => this.SetProperty<ObservableCollection<IConnectionPage>>(ref this._cdtLineAppearancePages, value, nameof (CdtLineAppearancePages));
    }

    public IConnectionPage SelectedCdtAppearancePage
    {
      get => this._selectedCdtAppearancePage;
      set
      {
        // No items are created for null, for index 0 (the placeholder "-- Select a Page --" entry)
        // or for an entry whose IsSelectable is false. Because of this, Refresh resetting the
        // picker to index 0 does not re-enter item creation.
        if (!this.SetProperty<IConnectionPage>(ref this._selectedCdtAppearancePage, value, nameof (SelectedCdtAppearancePage)) || value == null || this.CdtLineAppearancePages.IndexOf(value) == 0 || !((IAutoCompletable) value).IsSelectable)
          return;
        // A copy of the page list is passed, so CreateCdtItems can insert new pages into it before
        // sending it back to the service.
        this.CreateCdtItems(value, (IList<IPage>) this._paginationService.Pages.ToList<IPage>());
      }
    }

    /// <summary>
    /// This forwards to the handler that is currently active, which Init sets.
    /// </summary>
    public void DragCancelled() => this.Handler.DragCancelled();

    public string EditingTitle
    {
      get => this._editingTitle;
      set => this.SetProperty<string>(ref this._editingTitle, value, nameof (EditingTitle));
    }

    public int SelectedButtons
    {
      get => this._selectedButtons;
      set => this.SetProperty<int>(ref this._selectedButtons, value, nameof (SelectedButtons));
    }

    /// <summary>
    /// Refresh recomputes this. CheckFavoritePageForMinimumFloats reads it to block removals from
    /// the favorite page.
    /// </summary>
    public bool AddNewButtonEnabled
    {
      get => this._addNewButtonEnabled;
      set => this.SetProperty<bool>(ref this._addNewButtonEnabled, value, nameof (AddNewButtonEnabled));
    }

    public bool IsEditing
    {
      get => this._isEditing;
      set => this.SetProperty<bool>(ref this._isEditing, value, nameof (IsEditing));
    }

    public IDragDropHandler Handler
    {
      get => this._handler;
      set
      {
        // The old handler is kept aside so it can be reset after a swap.
        IDragDropHandler handler = this._handler;
        // A reset happens only when the handler really changed and a previous one existed, so
        // switching from page dragging to item dragging clears the page handler's state.
        if (!this.SetProperty<IDragDropHandler>(ref this._handler, value, nameof (Handler)) || handler == null)
          return;
        handler.Reset();
      }
    }

    /// <summary>
    /// A new list is built on each read, with the favorite page first and then the service's pages.
    /// With pages A, B and C it returns [Favorite, A, B, C]. Adding or removing entries in the
    /// returned list does not change the service, but the page objects in it are the ones the
    /// service holds.
    /// </summary>
    public IList<IPage> Pages
    {
      get
      {
        List<IPage> pages = new List<IPage>()
        {
          this._paginationService.FavoritePage
        };
        pages.AddRange(this._paginationService.Pages);
        return (IList<IPage>) pages;
      }
    }

    public CdtAppearancePageSelectionMode CdtAppearancePageSelectionMode
    {
      get => this._cdtAppearancePageSelectionMode;
      set => this.SetProperty<CdtAppearancePageSelectionMode>(ref this._cdtAppearancePageSelectionMode, value, nameof (CdtAppearancePageSelectionMode));
    }

    /// <summary>
    /// Decides how the page picker behaves for placing the current CDT extension's appearances. It
    /// returns Pages when no extension is current.
    /// </summary>
    private CdtAppearancePageSelectionMode CheckPageSpaces()
    {
      CdtAppearancePageSelectionMode spaces = CdtAppearancePageSelectionMode.Pages;
      if (this.CurrentExtension == null)
        return spaces;
      // This uses the service's pages only, without the favorite page.
      List<IPage> currentPages = this._paginationService.Pages.ToList<IPage>();
      int provisionedCdtAppearances = PaginationExtensions.ToProvisionedCdtAppearances(this._paginationService, this.CurrentExtension.ExtensionNumber);
      // Free spaces are the slots of pages not yet added, minus the blank items on existing pages,
      // taken as an absolute value. Example with SpacesPerPage 12: MaximumPages 5, 3 pages and 4
      // blanks gives |2*12 - 4| = 20.
      int freeSpaces = Math.Abs((this._paginationService.ApplicationSizeService.MaximumPages - currentPages.Count) * PaginationService.SpacesPerPage - currentPages.SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items)).Count<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.IsBlank)));
      int appearanceCount = this.CurrentExtension.Appearances.Count<ICdtExtensionAppearanceModel>();
      // Page choice stays open (Pages) only while another page can still be added and the free
      // spaces plus the appearances already provisioned exceed the extension's appearance count.
      bool hasEnoughSpaces = freeSpaces + provisionedCdtAppearances > appearanceCount;
      // Example: 20 free, 2 provisioned, 8 appearances and 3 of 5 pages gives 22 > 8, so Pages. At
      // 5 of 5 pages with 3 free and 0 provisioned, 3 < 8 gives Buttons, while 10 free would give
      // NoSpace.
      if (this._paginationService.ApplicationSizeService.MaximumPages > currentPages.Count & hasEnoughSpaces)
        spaces = CdtAppearancePageSelectionMode.Pages;
      else
        spaces = freeSpaces < this.CurrentExtension.Appearances.Count<ICdtExtensionAppearanceModel>() - provisionedCdtAppearances ? CdtAppearancePageSelectionMode.Buttons : CdtAppearancePageSelectionMode.NoSpace;
      return spaces;
    }

    public IPaginationItemAdapter SelectedAutoCompletableItem
    {
      get => this._selectedAutoCompletableItem;
      set
      {
        // Setting null clears the selection without creating a button.
        if (!this.SetProperty<IPaginationItemAdapter>(ref this._selectedAutoCompletableItem, value, nameof (SelectedAutoCompletableItem)) || value == null)
          return;
        // Picking anything other than a CDT appearance drops the current extension. Otherwise
        // CreateNewButton would keep placing that extension's appearances.
        if (!(this._selectedAutoCompletableItem.PaginationItem.Item is ICdtExtensionAppearanceModel))
          this.CurrentExtension = (ICdtExtensionViewModel) null;
        // This needs a slot set through SetCurrentItem that sits on some page, because
        // CreateNewButton looks the slot up with First.
        this.CreateNewButton();
      }
    }

    public ICdtExtensionViewModel CurrentExtension
    {
      get => this._currentExtension;
      set
      {
        if (!this.SetProperty<ICdtExtensionViewModel>(ref this._currentExtension, value, nameof (CurrentExtension)))
          return;
        // This keeps CurrentExtensionNumber in step with the extension, and a null extension
        // clears it.
        this.CurrentExtensionNumber = value?.ExtensionNumber;
      }
    }

    public string CurrentExtensionNumber
    {
      get => this._currentExtensionNumber;
      set => this.SetProperty<string>(ref this._currentExtensionNumber, value, nameof (CurrentExtensionNumber));
    }

    private void Undo()
    {
      // An empty undo list makes this a no-op.
      if (!this.UndoRedos.Any<IUndoRedo>())
        return;
      // Restoring is left to the last entry's ExecuteUndo. This method does not remove that entry
      // itself.
      this.UndoRedos.Last<IUndoRedo>().ExecuteUndo(this._paginationService, (IPaginationLayoutEditService) this);
    }

    private void DeletedSelected()
    {
      // Selection is gathered across all pages, favorites included, by the IsSelectedForDrag flag.
      List<IPaginationItem> allSelectedButtons = this.Pages.SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items)).Where<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.IsSelectedForDrag)).ToList<IPaginationItem>();
      // A single selected CDT box-on item blocks the whole delete, and the item selection is
      // reset.
      if (allSelectedButtons.Any<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item is ICdtBoxOnDialPadItem)))
      {
        this._notificationService.Publish("Box-On buttons cannot be deleted from layout. To remove, disconnect call via right-click menu", NotificationLevel.Warning);
        this._itemHandler.Reset();
      }
      else
        this.DeletedSelectedButtons(allSelectedButtons);
    }

    private void DeletePage(IPage pageForDeletion)
    {
      // The snapshot is taken before the removal, so Undo can bring the page back.
      this.AddUndoStep();
      List<IPage> list = this._paginationService.Pages.ToList<IPage>();
      // If the page is not in the list, the list is unchanged, but an undo step is still recorded
      // and the pages are still sent.
      list.Remove(pageForDeletion);
      this._paginationService.UpdatePages((IList<IPage>) list, (IPage) null, this._paginationService.FavoritePage);
    }

    private void AddPage()
    {
      this.AddUndoStep();
      // The new page gets SpacesPerPage blank slots.
      IPage page = Page.CreateBlankPage(PaginationService.SpacesPerPage, (IPaginationLayoutEditService) this);
      List<IPage> list = this._paginationService.Pages.ToList<IPage>();
      // The blank page goes right after PageOne. If PageOne is not in the list, IndexOf gives -1
      // and the page is inserted at index 0.
      int index = list.IndexOf(this._paginationService.PageOne) + 1;
      list.Insert(index, page);
      this._paginationService.UpdatePages((IList<IPage>) list, (IPage) null, this._paginationService.FavoritePage);
    }

    private async void ExitEditMode()
    {
      // Both lists hold only CDT appearance items. The modified list also skips float items.
      IList<IPaginationItem> modifiedItems = this.GetModifiedItems();
      IList<IPaginationItem> originalItems = this.GetOriginalItems();
      // The deleted lists are worked out before any dialog or save, while the snapshot in
      // _originalJson still exists.
      List<IPaginationItem> deletedItems = this.FindDeletedItems().ToList<IPaginationItem>();
      IList<IPaginationItem> deletedCdtItems = this.FindDeletedCdtItems(originalItems, modifiedItems);
      List<ICdtExtensionViewModel> list = this.FindAddedCdtExtensions(originalItems, modifiedItems).ToList<ICdtExtensionViewModel>();
      // The confirmation appears only when something would be deleted, and its count adds plain
      // and CDT deletions. Cancel keeps edit mode on and saves nothing.
      if (deletedItems.Any<IPaginationItem>() || deletedCdtItems.Count > 0)
      {
        if (!this._dialogService.ShowDialog("Delete Confirmation", $"There are ({deletedItems.Count + deletedCdtItems.Count}) connections which will be permanently removed from your page layout." + Environment.NewLine + "Once these are removed, the connections will need to be added from the Manage Connections page. Do you want to continue?", DialogType.OkCancel).GetValueOrDefault())
          return;
      }
      // Connections are torn down only after a successful save. On failure, edit mode stays on and
      // an error is published.
      if (await this._paginationService.SaveAsync((IList<IPage>) this._paginationService.Pages.ToList<IPage>()))
      {
        await this.DeleteConnectionsAsync((IEnumerable<IPaginationItem>) deletedItems);
        this.UnsubscribeCdtExtensions(deletedCdtItems);
        this.SubscribeToNewCdtExtensions((IEnumerable<ICdtExtensionViewModel>) list);
        this._notificationService.Publish("Layout update successful", NotificationLevel.Info);
        // Leaving edit mode clears the snapshot and the undo list. This is why the comparisons
        // above had to run first.
        this.SetEditMode(false);
        // Items is rebuilt as the current float items, then favorite non-float non-blank items,
        // then the non-blank items of every page. Union removes duplicates and keeps each item's
        // first position.
        List<IPaginationItem> list1 = this._paginationService.Items.Where<IPaginationItem>((Func<IPaginationItem, bool>) (i => i.IsFloat)).ToList<IPaginationItem>();
        this._paginationService.Items = new ObservableCollection<IPaginationItem>(list1.Union<IPaginationItem>(this._paginationService.FavoritePage.Items.Where<IPaginationItem>((Func<IPaginationItem, bool>) (i => !i.IsFloat && !i.IsBlank)).Union<IPaginationItem>(this._paginationService.Pages.SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items.Where<IPaginationItem>((Func<IPaginationItem, bool>) (i => !i.IsBlank)))))));
        // Button board settings are refreshed only when CDT extensions were added or removed, or
        // when a CDT speed dial was deleted.
        if (deletedCdtItems.Any<IPaginationItem>() || list.Any<ICdtExtensionViewModel>() || deletedItems.Any<IPaginationItem>((Func<IPaginationItem, bool>) (d => d.Item is ICdtSpeedDialViewModel)))
          this._buttonBoardService.RefreshSetting();
      }
      else
        this._notificationService.Publish("An error occured while saving the Layout.", NotificationLevel.Error);
    }

    private IList<IPaginationItem> GetOriginalItems()
    {
      // The pages are rebuilt from the snapshot, and the saved favorite page is appended to them.
      ObservableCollection<IPage> pages = this.ToPages(this._originalJson);
      pages.Add(this.ToFavoritePage(this._originalJson));
      // Only CDT appearance items are kept, and float items are not filtered out in this list.
      return (IList<IPaginationItem>) pages.SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items)).Where<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item is ICdtExtensionAppearanceModel)).ToList<IPaginationItem>();
    }

    private IList<IPaginationItem> GetModifiedItems()
    {
      // This reads the live layout through Pages, so favorite-page appearances count too.
      return (IList<IPaginationItem>) this.Pages.SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items)).Where<IPaginationItem>((Func<IPaginationItem, bool>) (p => !p.IsFloat && p.Item is ICdtExtensionAppearanceModel)).ToList<IPaginationItem>();
    }

    private void SubscribeToNewCdtExtensions(
      IEnumerable<ICdtExtensionViewModel> addedCdtExtensions)
    {
      foreach (ICdtExtensionViewModel cdtExtensionViewModel in addedCdtExtensions)
      {
        // Each added extension is marked provisioned before its subscription starts.
        cdtExtensionViewModel.UpdateProvisionedStatus(true);
        cdtExtensionViewModel.Subscribe();
      }
    }

    private void UnsubscribeCdtExtensions(IList<IPaginationItem> deletedCdtItems)
    {
      // An empty list skips the call to the manager.
      if (!deletedCdtItems.Any<IPaginationItem>())
        return;
      // Removed appearances are grouped by extension, so each extension is unsubscribed once.
      // Example: appearances 1 and 2 of extension X plus appearance 1 of Y give [X, Y].
      List<ICdtExtensionViewModel> list = deletedCdtItems.Select<IPaginationItem, ICdtExtensionAppearanceModel>((Func<IPaginationItem, ICdtExtensionAppearanceModel>) (x => x.Item as ICdtExtensionAppearanceModel)).ToList<ICdtExtensionAppearanceModel>().GroupBy<ICdtExtensionAppearanceModel, ICdtExtensionViewModel>((Func<ICdtExtensionAppearanceModel, ICdtExtensionViewModel>) (model => model.ExtensionViewModel)).Select<IGrouping<ICdtExtensionViewModel, ICdtExtensionAppearanceModel>, ICdtExtensionViewModel>((Func<IGrouping<ICdtExtensionViewModel, ICdtExtensionAppearanceModel>, ICdtExtensionViewModel>) (x => x.First<ICdtExtensionAppearanceModel>().ExtensionViewModel)).ToList<ICdtExtensionViewModel>();
      this._cdtManager.UnSubscribe(list);
    }

    private void CancelEditModel()
    {
      // With no undo steps there is nothing to restore, and edit mode simply ends.
      if (this.UndoRedos.Any<IUndoRedo>())
      {
        bool? dialogResult = this._dialogService.ShowDialog("Unsaved Changes", "Exit edit mode without saving changes?", DialogType.OkCancel);
        // Declining keeps edit mode on with the edits intact.
        if (!dialogResult.GetValueOrDefault())
          return;
        // Pages are rebuilt from the snapshot and the favorite page is rebuilt separately, before
        // edit mode clears that snapshot.
        ObservableCollection<IPage> pages = this.ToPages(this._originalJson);
        IPage favoritePage = this.GetFavoritePage();
        this._paginationService.UpdatePages((IList<IPage>) pages, (IPage) null, favoritePage);
      }
      this.SetEditMode(false);
    }

    private void CreateCdtItems(IConnectionPage connectionPage, IList<IPage> pages)
    {
      IPage page;
      // The trailing new-page picker entry is a BlankConnectionPage, so choosing it appends a
      // blank page to the passed list. Any other entry fills the page it wraps.
      if (connectionPage is BlankConnectionPage)
      {
        page = Page.CreateBlankPage(PaginationService.SpacesPerPage, (IPaginationLayoutEditService) this);
        pages.Add(page);
      }
      else
        page = connectionPage.Page;
      this.CreateCdtItems(pages, page);
    }

    private void CreateCdtItems(IList<IPage> pages, IPage page)
    {
      // The favorite page is added only for appearance lookups. The list sent to the service stays
      // without it.
      List<IPage> pagesWithFavorite = new List<IPage>()
      {
        this._paginationService.FavoritePage
      };
      pagesWithFavorite.AddRange((IEnumerable<IPage>) pages);
      // When the page was filled (or the favorites ran out of room) and the extension still yields
      // a next appearance, a blank page is inserted after it, or at index 0 when filling started
      // on favorites, and filling continues there. Example with 12 slots and 15 appearances: 12
      // are placed, then 3 go on a new page.
      if (this.AssignCdtItems(page, (IList<IPage>) pagesWithFavorite) && this.CurrentExtension?.GetNextAppearance((IList<IPage>) pagesWithFavorite) != null)
      {
        IPage blankPage = Page.CreateBlankPage(PaginationService.SpacesPerPage, (IPaginationLayoutEditService) this);
        int index = pages.IndexOf(page) + 1;
        if (page.IsFavorite)
          index = 0;
        pages.Insert(index, blankPage);
        this.CreateCdtItems(pages, blankPage);
      }
      // Each level of recursion recalculates, sends the pages and runs Refresh. Refresh resets the
      // picker to its placeholder entry, which the selection setter ignores.
      this.CalculateCdtLineAppearances();
      this.RefreshCdtLineAppearances(this.Pages);
      this.ClearCdtAppearanceMenu();
      this._paginationService.UpdatePages(pages, (IPage) null, this._paginationService.FavoritePage);
      this.Refresh();
    }

    private bool AssignCdtItems(IPage page, IList<IPage> pages)
    {
      // The loop walks a copy of the items, so Replace can change the page during the loop.
      foreach (IPaginationItem paginationItem in page.Items.ToList<IPaginationItem>())
      {
        // On the favorite page, filling stops with true once FavoriteHasSpace reports no room.
        if (page.IsFavorite && !page.FavoriteHasSpace())
          return true;
        if (paginationItem.IsBlank)
        {
          ICdtExtensionAppearanceModel model = this.CurrentExtension?.GetNextAppearance(pages);
          // False means the extension ran out of appearances before the page ran out of blanks, so
          // no further page is needed.
          if (model == null)
            return false;
          page.Replace(paginationItem, (IPaginationItem) new PaginationItem(model, (IPaginationLayoutEditService) this));
        }
      }
      // True is also returned for a page with no blank slots at all.
      return true;
    }

    public void CreateNewButton()
    {
      // Pages is searched, so a slot on the favorite page is found too. A slot on no page makes
      // First throw.
      IPage currentPage = this.Pages.First<IPage>((Func<IPage, bool>) (p => p.Items.Contains(this._currentItem)));
      int currentIndex = currentPage.Items.IndexOf(this._currentItem);
      if (currentIndex == -1)
        return;
      // There are three branches. A CDT appearance, or an extension already chosen, places that
      // extension's next appearance. A Pbx line appearance places its extension's next appearance.
      // Any other item is placed itself, and it is moved if it was already on the layout.
      if (this._selectedAutoCompletableItem?.PaginationItem.Item is ICdtExtensionAppearanceModel || this.CurrentExtension != null)
      {
        if (this._selectedAutoCompletableItem?.PaginationItem.Item is ICdtExtensionAppearanceModel pageAppearanceModel)
          this.CurrentExtension = pageAppearanceModel.ExtensionViewModel;
        // The extension is taken from the selected appearance when there is one, and from
        // CurrentExtension otherwise.
        PaginationItem paginationItem = new PaginationItem(this.CurrentExtension.GetNextAppearance(this.Pages), (IPaginationLayoutEditService) this);
        currentPage.InsertNewItem(currentIndex, (IPaginationItem) paginationItem);
        this.CalculateCdtLineAppearances();
        this.RefreshCdtLineAppearances(this.Pages);
        // The menu is shown on the new button only while the extension still yields another
        // appearance.
        this.SetCdtAppearanceMenu(currentPage.Items[currentIndex], this.CurrentExtension.GetNextAppearance(this.Pages) != null);
      }
      else if (this._selectedAutoCompletableItem?.PaginationItem.Item is IPbxExtensionAppearanceViewModel itemAppearanceViewModel)
      {
        PaginationItem paginationItem = new PaginationItem(itemAppearanceViewModel.ExtensionViewModel.GetNextAppearance(this.Pages), (IPaginationLayoutEditService) this);
        currentPage.InsertNewItem(currentIndex, (IPaginationItem) paginationItem);
        this.CalculateAppearanceInstances();
        this.RefreshLineAppearances(this.Pages);
        // The adapter now refers to the placed item.
        this._selectedAutoCompletableItem.PaginationItem = (IPaginationItem) paginationItem;
      }
      else
      {
        // An item already Assigned is first deleted from the page holding it, so selecting it
        // again moves it instead of copying it.
        if (this._selectedAutoCompletableItem?.Status == PaginationItemModificationStatus.Assigned)
        {
          IPage previousPage = this.Pages.FirstOrDefault<IPage>((Func<IPage, bool>) (p => p.Items.Any<IPaginationItem>((Func<IPaginationItem, bool>) (x => x.Item == this._selectedAutoCompletableItem.PaginationItem.Item))));
          if (previousPage != null)
          {
            IPaginationItem paginationItem = previousPage.Items.First<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item == this._selectedAutoCompletableItem.PaginationItem.Item));
            previousPage.DeleteItem(paginationItem);
          }
        }
        // A new pagination item wraps the same dial pad item.
        PaginationItem newItem = new PaginationItem(this._selectedAutoCompletableItem.PaginationItem.Item, (IPaginationLayoutEditService) this);
        currentPage.InsertNewItem(currentIndex, (IPaginationItem) newItem);
        // The adapter is marked Assigned with the page's number, or -1 on the favorite page.
        this.UpdateItemStatus(currentPage, this._selectedAutoCompletableItem, PaginationItemModificationStatus.Assigned);
        this._selectedAutoCompletableItem.PaginationItem = (IPaginationItem) newItem;
      }
      // The undo step is taken after the insert, so this snapshot holds the new layout.
      this.AddUndoStep();
      this._paginationService.UpdatePages((IList<IPage>) this._paginationService.Pages.ToList<IPage>(), (IPage) null, this._paginationService.FavoritePage);
      this.Refresh();
    }

    /// <summary>
    /// The handler is picked by the runtime type of item: pages go to the page handler and items to
    /// the item handler. Any other type keeps the current handler and is forwarded only if that
    /// handler accepts T.
    /// </summary>
    public void AppendDragSource<T>(T item)
    {
      if ((object) item is IPage)
        this.Handler = (IDragDropHandler) this._pageHandler;
      else if ((object) item is IPaginationItem)
        this.Handler = (IDragDropHandler) this._itemHandler;
      if (!(this.Handler is IDragDropHandler<T> handler))
        return;
      handler.AppendDragSource(item);
    }

    public void RemoveDragSource<T>(T item)
    {
      // Removal never switches handlers. It only goes to the current one if that handler accepts
      // T.
      if (!(this.Handler is IDragDropHandler<T> handler))
        return;
      handler.RemoveDragSource(item);
    }

    /// <summary>
    /// Handler selection works as in AppendDragSource. Switching handlers resets the one that was
    /// active before.
    /// </summary>
    public void StartDrag<T>(IDragInfo dragInfo, T item)
    {
      if ((object) item is IPage)
        this.Handler = (IDragDropHandler) this._pageHandler;
      else if ((object) item is IPaginationItem)
        this.Handler = (IDragDropHandler) this._itemHandler;
      if (!(this.Handler is IDragDropHandler<T> handler))
        return;
      handler.StartDrag(item, dragInfo);
    }

    public void DragOver<T>(IDropInfo dropInfo, T item)
    {
      // Drags that do not carry DragDropData are ignored.
      if (!(dropInfo.Data is DragDropData data))
        return;
      switch (data.DragDropMode)
      {
        case DragDropMode.Item:
          // When an item drag passes over an item, the page holding that item is given to the
          // handler, which must accept IPage or nothing happens. First throws if no page holds the
          // item.
          if ((object) item is IPaginationItem paginationItem)
          {
            IPage page = this.Pages.First<IPage>((Func<IPage, bool>) (x => x.Items.Contains(paginationItem)));
            (this.Handler as IDragDropHandler<IPage>)?.DragOver(page, dropInfo);
            break;
          }
          (this.Handler as IDragDropHandler<T>)?.DragOver(item, dropInfo);
          break;
        case DragDropMode.Page:
          (this.Handler as IDragDropHandler<T>)?.DragOver(item, dropInfo);
          break;
      }
    }

    public void Init(IPaginationService paginationService)
    {
      // The service and the handlers are created only on the first call. Later calls keep them,
      // but always start a new undo list and make the item handler active.
      if (this._paginationService == null)
      {
        this._paginationService = paginationService;
        this._pageHandler = new PageDragDropHandler(this._paginationService, (IPaginationLayoutEditService) this);
        this._itemHandler = new PaginationItemDragDropHandler(this._paginationService, this._notificationService, (IPaginationLayoutEditService) this);
      }
      this.UndoRedos = new ObservableCollection<IUndoRedo>();
      this.Handler = (IDragDropHandler) this._itemHandler;
    }

    /// <summary>
    /// The snapshot stores page flags, names and, for each item, only its id and its blank and
    /// float flags.
    /// </summary>
    public string SerializePages() => JsonConvert.SerializeObject((object) this.ToEditPages());

    private List<EditPage> ToEditPages()
    {
      List<EditPage> pages = new List<EditPage>();
      foreach (IPage page in this._paginationService.Pages)
      {
        EditPage editPage = this.CreateEditPage(page);
        pages.Add(editPage);
      }
      // The favorite page is written last. The readers below find it by its IsFavorite flag, not
      // by its position.
      pages.Add(this.CreateEditPage(this._paginationService.FavoritePage));
      return pages;
    }

    private EditPage CreateEditPage(IPage page)
    {
      EditPage editPage = new EditPage()
      {
        IsFavorite = page.IsFavorite,
        Name = page.Name,
        Items = new List<EditPaginationItem>()
      };
      foreach (IPaginationItem paginationItem in page.Items)
        editPage.Items.Add(new EditPaginationItem()
        {
          Id = paginationItem.Id,
          IsBlank = paginationItem.IsBlank,
          IsFloat = paginationItem.IsFloat
        });
      return editPage;
    }

    public ObservableCollection<IPage> ToPages(string json)
    {
      ObservableCollection<IPage> pages = new ObservableCollection<IPage>();
      // Only non-favorite pages are rebuilt, in saved order, and each call creates new page
      // objects.
      foreach (EditPage editPage in JsonConvert.DeserializeObject<List<EditPage>>(json).Where<EditPage>((Func<EditPage, bool>) (p => !p.IsFavorite)))
        pages.Add(editPage.ToPage((IPaginationLayoutEditService) this, this._paginationService));
      return pages;
    }

    public IPage ToFavoritePage(string json)
    {
      // This returns null when no saved page has IsFavorite set.
      return JsonConvert.DeserializeObject<List<EditPage>>(json).FirstOrDefault<EditPage>((Func<EditPage, bool>) (p => p.IsFavorite))?.ToPage((IPaginationLayoutEditService) this, this._paginationService);
    }

    public void Drop()
    {
      // The snapshot is taken before the handler changes anything, so Undo restores the layout as
      // it was before the drop.
      this.AddUndoStep();
      DragDropResult dragDropResult = this.Handler.Drop((IPaginationLayoutEditService) this);
      // Pages is read after the handler's drop, so appearances are re-slotted on the layout after
      // the drop.
      IList<IPage> pages = this.Pages;
      this.RefreshLineAppearances(pages);
      this.RefreshCdtLineAppearances(pages);
      // The handler's resulting page list and page one are sent to the service, with the favorite
      // page unchanged.
      this._paginationService.UpdatePages(dragDropResult.Pages, dragDropResult.PageOne, this._paginationService.FavoritePage);
      // The adapter list is rebuilt, so page numbers and statuses match the new layout.
      this.LoadPageData();
      this.Refresh();
    }

    private void RefreshCdtLineAppearances(IList<IPage> allPages)
    {
      // This runs only for the CDT product.
      if (this._userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.CDT)
        return;
      foreach (ICdtExtensionViewModel extension in (IEnumerable<ICdtExtensionViewModel>) this._cdtManager.Extensions)
      {
        int nextItemIndex = 0;
        // This extension's appearance items are taken in AllItems order.
        List<IPaginationItem> list = this._paginationService.AllItems.Where<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item is ICdtExtensionAppearanceModel appearanceModel && appearanceModel.ExtensionViewModel == extension)).ToList<IPaginationItem>();
        if (list.Any<IPaginationItem>())
        {
          // Non-float slots holding this extension's appearances are overwritten in page order
          // with the AllItems sequence. Example: AllItems a1, a2, a3 and slots showing a3, a1, a2
          // become a1, a2, a3. Slots beyond the AllItems count keep their item.
          foreach (IPage page in allPages.Where<IPage>((Func<IPage, bool>) (p => p.Items.Any<IPaginationItem>((Func<IPaginationItem, bool>) (x => !x.IsFloat && x.Item is ICdtExtensionAppearanceModel appearanceModel2 && appearanceModel2.ExtensionViewModel == extension)))))
          {
            for (int index = 0; index < page.Items.Count; ++index)
            {
              if (!page.Items[index].IsFloat && page.Items[index].Item is ICdtExtensionAppearanceModel appearanceModel3 && appearanceModel3.ExtensionViewModel == extension && list.Count > nextItemIndex)
              {
                IPaginationItem paginationItem = list[nextItemIndex];
                page.Items[index] = paginationItem;
                ++nextItemIndex;
              }
            }
          }
        }
      }
    }

    private void RefreshLineAppearances(IList<IPage> allPages)
    {
      // This runs only for the Pbx product.
      if (this._userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.Pbx)
        return;
      foreach (IPbxExtensionViewModel extension in (IEnumerable<IPbxExtensionViewModel>) this._pbxManager.Extensions)
      {
        // With IsCisco, slots are rewritten as in the CDT version, except that float items are
        // rewritten too.
        if (this._pbxManager.IsCisco)
        {
          int nextItemIndex = 0;
          List<IPaginationItem> list = this._paginationService.AllItems.Where<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item is IPbxExtensionAppearanceViewModel appearanceViewModel && appearanceViewModel.ExtensionViewModel == extension)).ToList<IPaginationItem>();
          if (list.Any<IPaginationItem>())
          {
            foreach (IPage page in allPages.Where<IPage>((Func<IPage, bool>) (p => p.Items.Any<IPaginationItem>((Func<IPaginationItem, bool>) (x => x.Item is IPbxExtensionAppearanceViewModel appearanceViewModel2 && appearanceViewModel2.ExtensionViewModel == extension)))))
            {
              for (int index = 0; index < page.Items.Count; ++index)
              {
                if (page.Items[index].Item is IPbxExtensionAppearanceViewModel appearanceViewModel3 && appearanceViewModel3.ExtensionViewModel == extension && list.Count > nextItemIndex)
                {
                  IPaginationItem paginationItem = list[nextItemIndex];
                  page.Items[index] = paginationItem;
                  ++nextItemIndex;
                }
              }
            }
          }
        }
        else
        {
          // Otherwise the slots stay as they are. The extension's appearances are collected in
          // page order, with duplicates removed, and handed to ReOrderLineAppearances.
          List<IPbxExtensionAppearanceViewModel> list = allPages.SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items)).ToList<IPaginationItem>().Distinct<IPaginationItem>().Where<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item is IPbxExtensionAppearanceViewModel appearanceViewModel && appearanceViewModel.ExtensionViewModel == extension)).Select<IPaginationItem, IDialPadItem>((Func<IPaginationItem, IDialPadItem>) (p => p.Item)).ToList<IDialPadItem>().OfType<IPbxExtensionAppearanceViewModel>().ToList<IPbxExtensionAppearanceViewModel>();
          extension.ReOrderLineAppearances(list);
        }
      }
    }

    private void AddUndoStep()
    {
      // Every step stores a full JSON snapshot of the current layout, with an empty second value.
      this.UndoRedos.Add((IUndoRedo) new UndoRedo(this.SerializePages(), string.Empty));
    }

    private void SetEditMode(bool enterEditMode)
    {
      if (enterEditMode)
      {
        // Entering edit mode resets the click mode to Normal and logs a KPI entry before the flag
        // changes.
        this._uiClickModeService.ChangeMode(UIClickMode.Normal);
        this._logService.Kpi("Edit Mode function used");
      }
      this.IsEditingMode = enterEditMode;
      // Page data and the page picker are loaded only when edit mode ends up on.
      if (!this.IsEditingMode)
        return;
      this.LoadPageData();
      this.SetupCdtLineAppearancePages();
    }

    public void SetCurrentItem(IPaginationItem paginationItem)
    {
      // This must be called before an autocomplete selection triggers CreateNewButton.
      this._currentItem = paginationItem;
    }

    private void SetupCdtLineAppearancePages()
    {
      // This runs only for the CDT product.
      if (this._userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.CDT)
        return;
      this.CdtLineAppearancePages = new ObservableCollection<IConnectionPage>(this._paginationService.GetCurrentSelectablePages());
      // The picker holds the placeholder at index 0, favorites at index 1, the service's
      // selectable pages, and last a blank new-page entry.
      this.CdtLineAppearancePages.Insert(0, (IConnectionPage) new BlankConnectionPage()
      {
        Name = "-- Select a Page --"
      });
      this.CdtLineAppearancePages.Insert(1, (IConnectionPage) new FavoriteConnectionPage(this._paginationService.FavoritePage));
      this.CdtLineAppearancePages.Add((IConnectionPage) new BlankConnectionPage()
      {
        // The trailing entry is selectable only while the service allows adding a page.
        IsSelectable = this._paginationService.CanAddPage()
      });
      // Selecting the placeholder last leaves the picker empty and, because the setter ignores
      // index 0, creates no items.
      this.SelectedCdtAppearancePage = this.CdtLineAppearancePages.First<IConnectionPage>();
    }

    public void LoadPageData()
    {
      this.AllPaginationItems = new ObservableCollection<IPaginationItemAdapter>();
      // Each item is paired with the number of the page holding it, favorite page included.
      var pagePaginationItemPair = this.Pages.SelectMany((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items), (pageAdapter, paginationItemAdapter) => new
      {
        PageNumber = pageAdapter.Number,
        PaginationItem = paginationItemAdapter
      }).ToList();
      // Items are ordered by group: ShoutDown, RingDown, Intercom, GroupBroadcast, Hoot, Pbx line
      // appearances, Pbx speed dials, CDT appearances, CDT speed dials, None, TvAudio, then
      // everything else. Within a group they are ordered by ButtonLabel.
      foreach (IPaginationItem paginationItem in this._paginationService.AllItems.OrderByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item.CallType == CallType.ShoutDown)).ThenByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item.CallType == CallType.RingDown)).ThenByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item.CallType == CallType.Intercom)).ThenByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item.CallType == CallType.GroupBroadcast)).ThenByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item.CallType == CallType.Hoot)).ThenByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item is IPbxExtensionAppearanceViewModel)).ThenByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item is IPbxSpeedDialViewModel)).ThenByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item is ICdtExtensionAppearanceModel)).ThenByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item is ICdtSpeedDialViewModel)).ThenByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item.CallType == CallType.None)).ThenByDescending<IPaginationItem, bool>((Func<IPaginationItem, bool>) (s => s.Item.CallType == CallType.TvAudio)).ThenBy<IPaginationItem, string>((Func<IPaginationItem, string>) (s => s.Item.ButtonLabel)).ToList<IPaginationItem>())
      {
        IDialPadItem dialPadItem = paginationItem.Item;
        // Pbx line appearances collapse to one adapter per extension. The first one met is added,
        // with the page of that specific appearance.
        if (dialPadItem is IPbxExtensionAppearanceViewModel lineAppearanceViewModel)
        {
          var anon = pagePaginationItemPair.FirstOrDefault(p => p.PaginationItem.Item == (object) lineAppearanceViewModel);
          if (!this.AllPaginationItems.Any<IPaginationItemAdapter>((Func<IPaginationItemAdapter, bool>) (p => p.PaginationItem.Item is IPbxExtensionAppearanceViewModel appearanceViewModel && object.Equals((object) appearanceViewModel.ExtensionViewModel, (object) lineAppearanceViewModel.ExtensionViewModel))))
          {
            // An item found on no page gets page number 0 and Unassigned status. This status later
            // drives the delete check when leaving edit mode.
            PaginationItemAdapter paginationItemAdapter = new PaginationItemAdapter(paginationItem, anon?.PageNumber ?? 0, anon == null ? PaginationItemModificationStatus.Unassigned : PaginationItemModificationStatus.Assigned);
            this.AllPaginationItems.Add((IPaginationItemAdapter) paginationItemAdapter);
          }
        }
        else
        {
          if (dialPadItem is ICdtExtensionAppearanceModel cdtExtensionAppearanceModel1)
          {
            // CDT appearances collapse to the one with InstanceId 1. Its page number comes from
            // any appearance of the same extension found on a page.
            if (cdtExtensionAppearanceModel1.InstanceId == 1)
            {
              var anon = pagePaginationItemPair.FirstOrDefault(p => p.PaginationItem.Item is ICdtExtensionAppearanceModel appearanceModel && appearanceModel.ExtensionViewModel == cdtExtensionAppearanceModel1.ExtensionViewModel);
              PaginationItemAdapter paginationItemAdapter = new PaginationItemAdapter(paginationItem, anon?.PageNumber ?? 0, anon == null ? PaginationItemModificationStatus.Unassigned : PaginationItemModificationStatus.Assigned);
              this.AllPaginationItems.Add((IPaginationItemAdapter) paginationItemAdapter);
            }
          }
          else
          {
            // Every other item gets its own adapter, matched to a page by the identical item.
            var anon = pagePaginationItemPair.FirstOrDefault(p => p.PaginationItem.Item == paginationItem.Item);
            PaginationItemAdapter paginationItemAdapter = new PaginationItemAdapter(paginationItem, anon?.PageNumber ?? 0, anon == null ? PaginationItemModificationStatus.Unassigned : PaginationItemModificationStatus.Assigned);
            this.AllPaginationItems.Add((IPaginationItemAdapter) paginationItemAdapter);
          }
        }
      }
      // Selectability and page lists are computed once the adapter list is complete.
      this.CalculateAppearanceInstances();
      this.CalculateCdtLineAppearances();
    }

    private void CalculateAppearanceInstances()
    {
      // This runs only for the Pbx product.
      if (this._userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.Pbx)
        return;
      // Pages with IsBlank set are left out of the placed counts.
      List<IPaginationItem> allItems = this.Pages.Where<IPage>((Func<IPage, bool>) (p => !p.IsBlank)).SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items)).ToList<IPaginationItem>();
      foreach (IPaginationItemAdapter paginationItemAdapter in this.AllPaginationItems.Where<IPaginationItemAdapter>((Func<IPaginationItemAdapter, bool>) (p => p.PaginationItem.Item is IPbxExtensionAppearanceViewModel)))
      {
        if (paginationItemAdapter.PaginationItem.Item is IPbxExtensionAppearanceViewModel appearanceViewModel)
        {
          // An extension stays selectable while fewer than NumberOfAppearance of its non-float
          // appearances are placed. Example: 3 allowed and 2 placed stays selectable, while 3
          // placed disables it.
          int placedCount = allItems.Count<IPaginationItem>((Func<IPaginationItem, bool>) (p => !p.IsFloat && p.Item is IPbxExtensionAppearanceViewModel appearanceViewModel1 && object.Equals((object) appearanceViewModel1.ExtensionViewModel, (object) appearanceViewModel.ExtensionViewModel)));
          // This lists the distinct page numbers holding any of the extension's appearances, float
          // ones included.
          paginationItemAdapter.LineAppearancePages = this.Pages.Where<IPage>((Func<IPage, bool>) (p => p.Items.Any<IPaginationItem>((Func<IPaginationItem, bool>) (x => x.Item is IPbxExtensionAppearanceViewModel appearanceViewModel2 && appearanceViewModel2.ExtensionViewModel == appearanceViewModel.ExtensionViewModel)))).Select<IPage, int>((Func<IPage, int>) (p => p.Number)).Distinct<int>().ToList<int>();
          ((IAutoCompletable) paginationItemAdapter).IsSelectable = appearanceViewModel.ExtensionViewModel.Extension.NumberOfAppearance > placedCount;
        }
      }
    }

    private void CalculateCdtLineAppearances()
    {
      // This runs only for the CDT product.
      if (this._userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.CDT)
        return;
      List<IPaginationItem> allItems = this.Pages.Where<IPage>((Func<IPage, bool>) (p => !p.IsBlank)).SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items)).ToList<IPaginationItem>();
      foreach (IPaginationItemAdapter paginationItemAdapter in this.AllPaginationItems.Where<IPaginationItemAdapter>((Func<IPaginationItemAdapter, bool>) (p => p.PaginationItem.Item is ICdtExtensionAppearanceModel)))
      {
        if (paginationItemAdapter.PaginationItem.Item is ICdtExtensionAppearanceModel appearanceModel)
        {
          // A CDT extension stays selectable until all of its appearances are placed. It is marked
          // Unassigned when none are left on the layout.
          int placedCount = allItems.Count<IPaginationItem>((Func<IPaginationItem, bool>) (p => !p.IsFloat && p.Item is ICdtExtensionAppearanceModel appearanceModel1 && object.Equals((object) appearanceModel1.ExtensionViewModel, (object) appearanceModel.ExtensionViewModel)));
          // This lists the distinct page numbers that show this extension, across all pages
          // including blank ones.
          paginationItemAdapter.LineAppearancePages = this.Pages.Where<IPage>((Func<IPage, bool>) (p => p.Items.Any<IPaginationItem>((Func<IPaginationItem, bool>) (x => x.Item is ICdtExtensionAppearanceModel appearanceModel2 && appearanceModel2.ExtensionViewModel == appearanceModel.ExtensionViewModel)))).Select<IPage, int>((Func<IPage, int>) (p => p.Number)).Distinct<int>().ToList<int>();
          ((IAutoCompletable) paginationItemAdapter).IsSelectable = appearanceModel.ExtensionViewModel.Appearances.Count<ICdtExtensionAppearanceModel>() > placedCount;
          // Example: with 4 appearances, 4 placed gives not selectable and Assigned, while 0
          // placed gives selectable and Unassigned.
          paginationItemAdapter.Status = placedCount == 0 ? PaginationItemModificationStatus.Unassigned : PaginationItemModificationStatus.Assigned;
        }
      }
    }

    private void UpdateItemStatus(
      IPage page,
      IPaginationItemAdapter selectedItem,
      PaginationItemModificationStatus status = PaginationItemModificationStatus.Unassigned)
    {
      // Appearance adapters are skipped, because the calculate methods set their status.
      if (selectedItem == null || selectedItem.PaginationItem.Item is IPbxExtensionAppearanceViewModel || selectedItem.PaginationItem.Item is ICdtExtensionAppearanceModel)
        return;
      // The adapter is found by id, so a passed adapter may stand for another adapter with the
      // same id.
      IPaginationItemAdapter paginationItemAdapter = this.AllPaginationItems.FirstOrDefault<IPaginationItemAdapter>((Func<IPaginationItemAdapter, bool>) (p => p.GetId() == selectedItem.GetId()));
      if (paginationItemAdapter == null)
        return;
      // The page number becomes 0 for no page, -1 for the favorite page, and otherwise the page's
      // own number.
      paginationItemAdapter.PageNumber = page == null ? 0 : (page.IsFavorite ? -1 : page.Number);
      paginationItemAdapter.Status = status;
    }

    public void UpdateDeleteSelection()
    {
      // The count covers all pages, favorites included.
      this.SelectedButtons = this.Pages.SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items)).Count<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.IsSelectedForDrag));
    }

    private void DeletedSelectedButtons(List<IPaginationItem> selectedForDeleteButtons)
    {
      // Any MulticastClient item blocks the whole delete and resets the selection.
      if (selectedForDeleteButtons.Count<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item is MulticastClient)) > 0)
      {
        this._notificationService.Publish("Audio broadcast and Hoots cannot be deleted from your page layout. Please reassign to another button position to provision a new button", NotificationLevel.Warning);
        this._itemHandler.Reset();
      }
      else
      {
        // This holds the extensions of the selected CDT appearances, each listed once.
        List<ICdtExtensionViewModel> cdtExtensions = selectedForDeleteButtons.Select<IPaginationItem, IDialPadItem>((Func<IPaginationItem, IDialPadItem>) (p => p.Item)).OfType<ICdtExtensionAppearanceModel>().Select<ICdtExtensionAppearanceModel, ICdtExtensionViewModel>((Func<ICdtExtensionAppearanceModel, ICdtExtensionViewModel>) (a => a.ExtensionViewModel)).Distinct<ICdtExtensionViewModel>().ToList<ICdtExtensionViewModel>();
        if (cdtExtensions.Any<ICdtExtensionViewModel>())
        {
          string extensionNumbers = string.Join(", ", cdtExtensions.Select<ICdtExtensionViewModel, string>((Func<ICdtExtensionViewModel, string>) (e => e.ExtensionNumber)));
          // Confirming widens the delete to every appearance of those extensions found in
          // AllItems. Declining drops only the CDT appearances and continues with the rest.
          bool? dialogResult = this._dialogService.ShowDialogDeleteCdtLa("Remove All Line Appearances", "An extension must have all appearances provisioned to your layout in order to work. Deleting one appearance requires all other appearances to also be deleted. By proceeding with this action, all line appearances for", "extension(s) " + extensionNumbers, "will be removed from your layout. Would you like to continue?");
          if (dialogResult.GetValueOrDefault())
          {
            foreach (ICdtExtensionAppearanceModel app in cdtExtensions.SelectMany<ICdtExtensionViewModel, ICdtExtensionAppearanceModel>((Func<ICdtExtensionViewModel, IEnumerable<ICdtExtensionAppearanceModel>>) (x => x.Appearances)))
            {
              if (!selectedForDeleteButtons.Any<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item == (object) app)))
              {
                IPaginationItem paginationItem = this._paginationService.AllItems.FirstOrDefault<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item == (object) app));
                if (paginationItem != null)
                  selectedForDeleteButtons.Add(paginationItem);
              }
            }
          }
          else
          {
            selectedForDeleteButtons = selectedForDeleteButtons.Where<IPaginationItem>((Func<IPaginationItem, bool>) (p => !(p.Item is ICdtExtensionAppearanceModel))).ToList<IPaginationItem>();
          }
        }
        // When nothing is left to delete, the selection is reset and no undo step is recorded.
        if (selectedForDeleteButtons.Count == 0)
        {
          this._itemHandler.Reset();
        }
        else
        {
          // The snapshot is taken before any removal, so Undo restores every deleted item
          // together.
          this.AddUndoStep();
          foreach (IPaginationItem selectedForDeleteButton in selectedForDeleteButtons)
          {
            // Items that are on no page, such as added appearances missing from the layout, are
            // skipped.
            IPage page = this.Pages.FirstOrDefault<IPage>((Func<IPage, bool>) (p => p.Items.Contains(selectedForDeleteButton)));
            if (page == null)
              continue;
            if (page.Items.IndexOf(selectedForDeleteButton) != -1)
            {
              // The deleted item's adapter goes to page 0 with Unassigned status, which
              // FindDeletedItems reports on exit.
              page.DeleteItem(selectedForDeleteButton);
              IPaginationItemAdapter paginationItemAdapter = this.AllPaginationItems.FirstOrDefault<IPaginationItemAdapter>((Func<IPaginationItemAdapter, bool>) (p => p.PaginationItem.Item == selectedForDeleteButton.Item));
              if (paginationItemAdapter != null)
                this.UpdateItemStatus((IPage) null, paginationItemAdapter);
            }
            else
              return;
          }
          // Only one appearance kind is recalculated per call, and the Pbx kind is checked first.
          if (selectedForDeleteButtons.Any<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item is IPbxExtensionAppearanceViewModel)))
          {
            this.CalculateAppearanceInstances();
            this.RefreshLineAppearances(this.Pages);
          }
          else if (selectedForDeleteButtons.Any<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item is ICdtExtensionAppearanceModel)))
          {
            ICdtExtensionViewModel extensionViewModel = (selectedForDeleteButtons.First<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.Item is ICdtExtensionAppearanceModel)).Item as ICdtExtensionAppearanceModel)?.ExtensionViewModel;
            // The extension stays current only while one of its non-float appearances remains, so
            // a full removal clears it.
            this.CurrentExtension = this.Pages.SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items)).Any<IPaginationItem>((Func<IPaginationItem, bool>) (x => x.Item is ICdtExtensionAppearanceModel appearanceModel2 && appearanceModel2.ExtensionViewModel == extensionViewModel && !x.IsFloat)) ? extensionViewModel : (ICdtExtensionViewModel) null;
            this.CalculateCdtLineAppearances();
            this.RefreshCdtLineAppearances(this.Pages);
          }
          // The selection is reset before the pages are sent and Refresh runs.
          this._itemHandler.Reset();
          this._paginationService.UpdatePages((IList<IPage>) this._paginationService.Pages.ToList<IPage>(), (IPage) null, this._paginationService.FavoritePage);
          this.Refresh();
        }
      }
    }

    private void Refresh()
    {
      // Example: 3 float buttons on favorites enables adding and 2 does not.
      this.AddNewButtonEnabled = this._paginationService.FavoritePage.Items.Count<IPaginationItem>((Func<IPaginationItem, bool>) (p => p.IsFloat)) > 2;
      this.CdtAppearancePageSelectionMode = this.CheckPageSpaces();
      // CDT mode stays on only while the current extension still yields an appearance.
      this.IsCdtLineAppearanceMode = this.IsCdtAppearancesAvailable();
      this.SetupCdtLineAppearancePages();
    }

    private bool IsCdtAppearancesAvailable()
    {
      // This clears CurrentExtension as a side effect when no appearance is left.
      if (this.CurrentExtension?.GetNextAppearance(this.Pages) != null)
        return true;
      this.CurrentExtension = (ICdtExtensionViewModel) null;
      return false;
    }

    private IEnumerable<IPaginationItem> FindDeletedItems()
    {
      // Only non-CDT entries marked Unassigned are candidates. They are reported as deleted only if
      // they sat in a non-blank, non-float slot of the original layout.
      List<IPaginationItem> unAssignedList = this.AllPaginationItems.Where<IPaginationItemAdapter>((Func<IPaginationItemAdapter, bool>) (allItems => !(allItems.PaginationItem.Item is ICdtExtensionAppearanceModel) && allItems.Status == PaginationItemModificationStatus.Unassigned)).Select<IPaginationItemAdapter, IPaginationItem>((Func<IPaginationItemAdapter, IPaginationItem>) (allItems => allItems.PaginationItem)).ToList<IPaginationItem>();
      if (unAssignedList.Count == 0)
        return Enumerable.Empty<IPaginationItem>();
      // The snapshot pages are rebuilt only when there are candidates.
      ObservableCollection<IPage> pages = this.ToPages(this._originalJson);
      pages.Add(this.ToFavoritePage(this._originalJson));
      // Matching uses ==, so a snapshot item counts only if it is the same object as the adapter's
      // item.
      return (IEnumerable<IPaginationItem>) pages.SelectMany<IPage, IPaginationItem>((Func<IPage, IEnumerable<IPaginationItem>>) (p => p.Items)).Where<IPaginationItem>((Func<IPaginationItem, bool>) (paginationItem => !paginationItem.IsBlank && !paginationItem.IsFloat && unAssignedList.Any<IPaginationItem>((Func<IPaginationItem, bool>) (unAssignedItem => unAssignedItem == paginationItem)))).ToList<IPaginationItem>();
    }

    private IList<IPaginationItem> FindDeletedCdtItems(
      IEnumerable<IPaginationItem> originalItems,
      IEnumerable<IPaginationItem> modifiedItems)
    {
      // An original appearance counts as deleted when no modified item has its C9RefNum, and
      // non-CDT items give null. Example: originals 10, 11 and 12 against modified 10 and 12
      // return the item for 11.
      return (IList<IPaginationItem>) originalItems.Where<IPaginationItem>((Func<IPaginationItem, bool>) (originalItem => modifiedItems.All<IPaginationItem>((Func<IPaginationItem, bool>) (p => (p.Item as ICdtExtensionAppearanceModel)?.C9RefNum != (originalItem.Item as ICdtExtensionAppearanceModel)?.C9RefNum)))).ToList<IPaginationItem>();
    }

    private IEnumerable<ICdtExtensionViewModel> FindAddedCdtExtensions(
      IEnumerable<IPaginationItem> originalItems,
      IEnumerable<IPaginationItem> modifiedItems)
    {
      // This is the reverse of FindDeletedCdtItems: it finds modified appearances whose C9RefNum
      // is absent from the originals.
      List<IPaginationItem> list = modifiedItems.Where<IPaginationItem>((Func<IPaginationItem, bool>) (modifiedItem => originalItems.All<IPaginationItem>((Func<IPaginationItem, bool>) (p => (p.Item as ICdtExtensionAppearanceModel)?.C9RefNum != (modifiedItem.Item as ICdtExtensionAppearanceModel)?.C9RefNum)))).ToList<IPaginationItem>();
      // Added appearances are reduced to one extension each. The result is a deferred query that
      // the caller materializes with ToList.
      return list.Any<IPaginationItem>() ? list.Select<IPaginationItem, ICdtExtensionAppearanceModel>((Func<IPaginationItem, ICdtExtensionAppearanceModel>) (x => x.Item as ICdtExtensionAppearanceModel)).GroupBy<ICdtExtensionAppearanceModel, ICdtExtensionViewModel>((Func<ICdtExtensionAppearanceModel, ICdtExtensionViewModel>) (model => model?.ExtensionViewModel)).Select<IGrouping<ICdtExtensionViewModel, ICdtExtensionAppearanceModel>, ICdtExtensionAppearanceModel>((Func<IGrouping<ICdtExtensionViewModel, ICdtExtensionAppearanceModel>, ICdtExtensionAppearanceModel>) (x => x?.First<ICdtExtensionAppearanceModel>())).Select<ICdtExtensionAppearanceModel, ICdtExtensionViewModel>((Func<ICdtExtensionAppearanceModel, ICdtExtensionViewModel>) (x => x?.ExtensionViewModel)) : (IEnumerable<ICdtExtensionViewModel>) new List<ICdtExtensionViewModel>();
    }

    private async Task DeleteConnectionsAsync(IEnumerable<IPaginationItem> deletedList)
    {
      // Items are handled one at a time, and each teardown is awaited before the next.
      foreach (IPaginationItem paginationItem in deletedList)
      {
        // Pending items are only dropped from AllItems.
        if (paginationItem.Item.IsPending)
        {
          this._paginationService.AllItems.Remove(paginationItem);
        }
        else
        {
          IDialPadItem dialPadItem = paginationItem.Item;
          switch (dialPadItem.CallType)
          {
            case CallType.ShoutDown:
            case CallType.RingDown:
              // ShoutDown, RingDown and GroupBroadcast, as well as non-dynamic Intercom and
              // TvAudio further below, are unsubscribed by item id.
              await this._buttonConnectionManager.Value.Unsubscribe(paginationItem.Id);
              continue;
            case CallType.GroupBroadcast:
              await this._buttonConnectionManager.Value.Unsubscribe(paginationItem.Id);
              continue;
            case CallType.Intercom:
              if (!(dialPadItem is ISipDynamicIntercomSpeedDialModel intercomSpeedDial))
              {
                await this._buttonConnectionManager.Value.Unsubscribe(paginationItem.Id);
                continue;
              }
              // A dynamic intercom item leaves AllItems only when DeleteSpeedDial reports success.
              if (!await this._dynamicIntercomService.DeleteSpeedDial(intercomSpeedDial))
                continue;
              this._paginationService.AllItems.Remove(paginationItem);
              continue;
            case CallType.Pbx:
              // Pbx and CDT speed dials leave AllItems and are removed from their manager by
              // C9RefNum. Other call types are left alone.
              if (paginationItem.Item is IPbxSpeedDialViewModel pbxSpeedDialViewModel)
              {
                this._paginationService.AllItems.Remove(paginationItem);
                this._pbxManager.RemoveSpeedDial(pbxSpeedDialViewModel.C9RefNum);
              }
              continue;
            case CallType.CloudDialTone:
              if (paginationItem.Item is ICdtSpeedDialViewModel speedDialViewModel)
              {
                this._paginationService.AllItems.Remove(paginationItem);
                this._cdtManager.RemoveSpeedDial(speedDialViewModel.C9RefNum);
              }
              continue;
            case CallType.TvAudio:
              if (paginationItem.Item is ITvAudioViewModel)
                await this._buttonConnectionManager.Value.Unsubscribe(paginationItem.Id);
              continue;
          }
        }
      }
    }

    public bool CheckFavoritePageForMinimumFloats(IPaginationItem currentItem)
    {
      // Null items and items not on the favorite page always pass. AddNewButtonEnabled reflects
      // the float count from the last Refresh.
      if (currentItem != null && this._paginationService.FavoritePage.Items.Contains(currentItem) && !this.AddNewButtonEnabled)
      {
        this._notificationService.Publish("Minimum 2 Float buttons are required", NotificationLevel.Warning);
        return false;
      }
      return true;
    }

    private void RemoveCdtLineAppearance(IPaginationItem selectedItem)
    {
      // Outside edit mode this does nothing.
      if (!this.IsEditingMode)
        return;
      // An appearance of an extension other than the current one is ignored.
      if (this.CurrentExtension != null && selectedItem.Item is ICdtExtensionAppearanceModel appearanceModel && appearanceModel.ExtensionViewModel != this.CurrentExtension)
        return;
      // Float items are never removed here. Other items go through the same delete path as a
      // selection, including the confirmation to remove all of an extension's appearances.
      if (!selectedItem.IsFloat)
        this.DeletedSelectedButtons(new List<IPaginationItem>()
        {
          selectedItem
        });
    }

    private void SetCdtAppearanceMenu(IPaginationItem paginationItem, bool showMenu = true)
    {
      // The previous menu is hidden first, so at most one menu is open.
      this.ClearCdtAppearanceMenu();
      // The item is remembered even when showMenu is false, so a later clear targets it.
      this._cdtAppearanceMenuItem = paginationItem;
      if (!showMenu)
        return;
      this._cdtAppearanceMenuItem.ShowCdtAppearanceSelection = true;
    }

    private void ClearCdtAppearanceMenu()
    {
      if (this._cdtAppearanceMenuItem == null || !this._cdtAppearanceMenuItem.ShowCdtAppearanceSelection)
        return;
      this._cdtAppearanceMenuItem.ShowCdtAppearanceSelection = false;
    }

    private IPage GetFavoritePage()
    {
      IPage savedFavoritePage = this.ToFavoritePage(this._originalJson);
      // This returns null when the snapshot holds no favorite page.
      if (savedFavoritePage == null)
        return (IPage) null;
      // The rebuild starts from a blank favorite page, so saved floats and blanks take the blank
      // page's defaults.
      IPage favoritePage = FavoritePage.CreateBlankFavoritePage(PaginationService.FavoritePageSpaces, (IPaginationLayoutEditService) this);
      foreach (IPaginationItem paginationItem in savedFavoritePage.Items.Where<IPaginationItem>((Func<IPaginationItem, bool>) (p => !p.IsFloat && !p.IsBlank)))
      {
        // The saved item keeps its index. Both pages must have at least that many slots, or
        // RemoveAt throws.
        int index = savedFavoritePage.Items.IndexOf(paginationItem);
        // RemoveAt followed by Insert replaces the slot in place and keeps the page size
        // unchanged.
        favoritePage.Items.RemoveAt(index);
        favoritePage.Items.Insert(index, paginationItem);
      }
      return favoritePage;
    }
  }
}
