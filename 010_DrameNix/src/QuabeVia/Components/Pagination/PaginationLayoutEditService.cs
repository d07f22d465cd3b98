/*
 * Runs the edit mode of a paged button layout: it snapshots the layout as JSON when editing
 * starts, records undo snapshots as pages and buttons are added, moved or deleted, and either
 * saves or restores the layout when editing ends. Drag and drop events are routed to a page
 * handler or an item handler depending on what is being dragged. Adapters in AllPaginationItems
 * track, for every connection, whether it is placed and on which page, and Cdt line appearances
 * are placed per extension through a page picker. Init must run before anything else, because it
 * supplies the pagination service, the drag handlers and the undo list that every other member
 * uses. On exit, the saved snapshot is compared with the live pages to find removed connections,
 * which are unsubscribed or deleted only after the save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.TvAudio.Contracts;
using C9CallTypes.Pbx.Core;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Events;
using DrameNix.Common.ProductType;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using GongSolutions.Wpf.DragDrop;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using QuabeVia.Components.ExtensionAppearances;
using Newtonsoft.Json;
using QuabeVia.Components.Community.Pagination.Adapters;
using QuabeVia.Components.RequestInvitation;
using C9CallTypes.Pbx;
using DrameNix.Common.Concurrency;
using System.Threading.Tasks;

namespace QuabeVia.Components.Pagination
{
    /// <summary>
    /// Exposes its edit state as bindable properties and commands. The static Instance refers to
    /// whichever object was constructed last.
    /// </summary>
    public class PaginationLayoutEditService : BindableBase, IPaginationLayoutEditService
    {
        private readonly IApplicationSizeService _applicationSizeService;
        private readonly ITraderProductTypeService _productTypeService;
        private readonly ILogService _logService;
        private readonly IPbxManager _pbxManager;
        private readonly INotificationService _notificationService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IDialogService _dialogService;
        private readonly ICdtManager _cdtManager;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IUIClickModeService _uiClickModeService;
        private readonly IButtonBoardService _buttonBoardService;
        /// <summary>
        /// Slot that a newly chosen button replaces. It is set through SetCurrentItem and cleared
        /// when edit mode starts. CreateNewButton looks up its page and index.
        /// </summary>
        private IPaginationItem _currentItem;
        /// <summary>
        /// Entry picked from the autocomplete list. Setting it through the property inserts the
        /// entry at _currentItem right away.
        /// </summary>
        private IPaginationItemAdapter _selectedAutoCompletableItem;
        /// <summary>
        /// Assigned only by the first Init call. Later calls keep the first service.
        /// </summary>
        private IPaginationService _paginationService;
        /// <summary>
        /// Rebuilt by LoadPageData, with one adapter per connection that holds its page number and
        /// its assigned status.
        /// </summary>
        private ObservableCollection<IPaginationItemAdapter> _allPaginationItems;
        private string _editingTitle;
        private int _selectedButtons;
        private bool _isEditing;
        private IPage _editingPage;
        /// <summary>
        /// Active drag handler. It is always either _pageHandler or _itemHandler, and both are
        /// created in Init.
        /// </summary>
        private IDragDropHandler _handler;
        private PageDragDropHandler _pageHandler;
        private PaginationItemDragDropHandler _itemHandler;
        public static PaginationLayoutEditService Instance;
        private bool _isEditingMode;
        /// <summary>
        /// Layout snapshots, with the newest last. AddUndoStep fills only the undo JSON and leaves
        /// the redo part empty.
        /// </summary>
        private ObservableCollection<IUndoRedo> _undoRedos;
        /// <summary>
        /// Layout JSON taken when edit mode is entered, and empty otherwise. It is the baseline for
        /// cancelling, for finding removed connections and for rebuilding the favorite page.
        /// </summary>
        private string _originalJson;
        private ObservableCollection<IConnectionPage> _cdtLineAppearancePages;
        private IConnectionPage _selectedCdtAppearancePage;
        private ICdtExtensionViewModel _currentExtension;
        private string _currentExtensionNumber;
        private bool _isCdtLineAppearanceMode;
        private CdtAppearancePageSelectionMode _cdtAppearancePageSelectionMode;
        private bool _addNewButtonEnabled;
        /// <summary>
        /// Last item whose appearance picker was shown. It is kept so that ClearCdtAppearanceMenu
        /// can hide that picker before another one opens.
        /// </summary>
        private IPaginationItem _cdtAppearanceMenuItem;
        /// <summary>
        /// Resolved from the container on first use, which happens only in DeleteConnectionsAsync.
        /// </summary>
        private Lazy<IButtonConnectionManager> _buttonConnectionManager;
        private int _numberOfDeletableSelectedItems;

        /// <summary>
        /// Replaced with a new, empty collection on every Init call. Undo acts only on its last
        /// entry.
        /// </summary>
        public ObservableCollection<IUndoRedo> UndoRedos
        {
            get => _undoRedos;
            set => SetProperty(ref _undoRedos, value);
        }

        public ICommand StartEditCommand { get; }

        public ICommand CompleteEditingCommand { get; }

        public ICommand EnterEditModeCommand { get; }

        public ICommand ExitEditModeCommand { get; }

        public ICommand CancelEditModeCommand { get; }

        public ICommand AddPageCommand { get; }

        public ICommand DeletePageCommand { get; }

        public ICommand UndoCommand { get; }

        public ICommand DeleteSelectedCommand { get; }

        public ICommand CdtLineAppearanceRemoveCommand { get; }

        public ObservableCollection<IPaginationItemAdapter> AllPaginationItems
        {
            get => _allPaginationItems;
            private set => SetProperty(ref _allPaginationItems, value);
        }

        public IPage EditingPage
        {
            get => _editingPage;
            set => SetProperty(ref _editingPage, value);
        }

        public bool IsEditingMode
        {
            get => _isEditingMode;
            private set
            {
                // Returns when the value did not change, so setting the current mode again neither
                // retakes the snapshot nor clears the undo history.
                if (!SetProperty(ref _isEditingMode, value))
                {
                    return;
                }

                // The snapshot must be taken before any edit. Cancel, GetFavoritePage and the
                // deleted-item checks all deserialize it later.
                _originalJson = value ? SerializePages() : string.Empty;

                // Uses the field directly, so Init must have created the collection before the
                // mode is first toggled.
                _undoRedos.Clear();

                if (!_isEditingMode)
                {
                    // Leaving edit mode abandons any drag in progress on the active handler and
                    // switches off the line appearance picker.
                    DragCancelled();
                    IsCdtLineAppearanceMode = false;
                }
                else
                {
                    // Clearing the extension and the insert slot before Refresh makes
                    // IsCdtAppearancesAvailable report false, so a new session starts with the
                    // picker closed.
                    CurrentExtension = null;
                    _currentItem = null;
                    Refresh();
                }

                // Runs in both directions so that no item keeps its appearance selection open
                // across a mode change.
                ClearCdtAppearanceMenu();
            }
        }

        public bool IsCdtLineAppearanceMode
        {
            get => _isCdtLineAppearanceMode;
            set
            {
                SetProperty(ref _isCdtLineAppearanceMode, value);
                // Raised on every set, even when the flag did not change, so views bound to the
                // number re-read it whenever the mode is assigned.
                RaisePropertyChanged(nameof(CurrentExtensionNumber));
            }
        }

        public ObservableCollection<IConnectionPage> CdtLineAppearancePages
        {
            get => _cdtLineAppearancePages;
            set => SetProperty(ref _cdtLineAppearancePages, value);
        }

        public IConnectionPage SelectedCdtAppearancePage
        {
            get => _selectedCdtAppearancePage;
            set
            {
                // Returns when the same page is chosen again or when the selection is cleared.
                if (!SetProperty(ref _selectedCdtAppearancePage, value) || value == null)
                {
                    return;
                }

                // Index 0 is the "-- Select a Page --" placeholder added by
                // SetupCdtLineAppearancePages, and the trailing blank entry is not selectable once
                // the page limit is reached. Picking either one does nothing. Because
                // SetupCdtLineAppearancePages selects the placeholder itself, rebuilding the list
                // never places appearances.
                if (CdtLineAppearancePages.IndexOf(value) == 0 || !value.IsSelectable)
                {
                    return;
                }

                // Places the current extension's appearances on the chosen page. The page list
                // passed in is a fresh copy built by ToList.
                CreateCdtItems(value, _paginationService.Pages.ToList());
            }
        }

        /// <summary>
        /// Forwards the cancel to the handler that is currently active.
        /// </summary>
        public void DragCancelled()
        {
            Handler.DragCancelled();
        }

        public string EditingTitle
        {
            get => _editingTitle;
            set => SetProperty(ref _editingTitle, value);
        }

        public int SelectedButtons
        {
            get => _selectedButtons;
            set => SetProperty(ref _selectedButtons, value);
        }

        public bool AddNewButtonEnabled
        {
            get => _addNewButtonEnabled;
            set => SetProperty(ref _addNewButtonEnabled, value);
        }

        public bool IsEditing
        {
            get => _isEditing;
            set => SetProperty(ref _isEditing, value);
        }

        public IDragDropHandler Handler
        {
            get => _handler;
            set
            {
                // The previous handler is captured before SetProperty overwrites the field, so it
                // can be reset after a real switch.
                var previousHandler = _handler;
                if (!SetProperty(ref _handler, value))
                {
                    return;
                }

                // Resetting the handler that was replaced stops its drag state from leaking into
                // the next drag, which the other handler runs. Nothing is reset when the same
                // handler is assigned again.
                previousHandler?.Reset();
            }
        }

        /// <summary>
        /// Builds a new list on each read, with the favorite page at index 0 followed by the
        /// regular pages. Changes to the list do not reach the service, but the page objects in it
        /// are the live ones.
        /// </summary>
        public IList<IPage> Pages
        {
            get
            {
                var pages = new List<IPage> { _paginationService.FavoritePage };
                pages.AddRange(_paginationService.Pages);
                return pages;
            }
        }

        public CdtAppearancePageSelectionMode CdtAppearancePageSelectionMode
        {
            get => _cdtAppearancePageSelectionMode;
            set => SetProperty(ref _cdtAppearancePageSelectionMode, value);
        }

        /// <summary>
        /// Decides how the page picker is offered for the current extension: Pages when no
        /// extension is set or the service is not a PaginationService, and otherwise Pages, Page or
        /// None, depending on free space against the appearances still to place.
        /// </summary>
        private CdtAppearancePageSelectionMode CheckPageSpaces()
        {
            var pageSelectionMode = CdtAppearancePageSelectionMode.Pages;

            //if current extension is not selected return directly
            if (CurrentExtension == null || !(_paginationService is PaginationService service))
            {
                return pageSelectionMode;
            }

            var pages = _paginationService.Pages.ToList();

            var provisionedCdtAppearances = _paginationService.ToProvisionedCdtAppearances(CurrentExtension.ExtensionNumber);

            // Slots on pages not yet created, minus blank slots on the existing pages. For
            // example, with a maximum of 5 pages, 3 pages present, 12 spaces per page and 4 blank
            // items, the result is 2 × 12 − 4 = 20. Math.Abs keeps the first term non-negative if
            // the page count goes over the maximum.
            var noBlankCdtButtons = Math.Abs(service.ApplicationSizeService.MaximumPages - pages.Count) * PaginationService.SpacesPerPage
                                    - pages.SelectMany(p => p.Items).Count(p => p.IsBlank);

            // With the example value 20, 1 appearance already provisioned and 6 appearances in
            // total, 20 + 1 > 6 is true.
            var isBlankCdtButtons = (noBlankCdtButtons + provisionedCdtAppearances) > CurrentExtension.Appearances.Count();
            //If pageNumber count is lesser then Max pages, return `New Page` according to that
            if (service.ApplicationSizeService.MaximumPages > pages.Count && isBlankCdtButtons)
            {
                // Another page can still be added and the computed space exceeds the appearance
                // count, so the full page list is offered.
                pageSelectionMode = CdtAppearancePageSelectionMode.Pages;

            }
            else
            {
                //include blank pages, Extension appearance
                pageSelectionMode = noBlankCdtButtons < (CurrentExtension.Appearances.Count() - provisionedCdtAppearances) ? CdtAppearancePageSelectionMode.Page : CdtAppearancePageSelectionMode.None;
            }

            return pageSelectionMode;
        }

        public IPaginationItemAdapter SelectedAutoCompletableItem
        {
            get => _selectedAutoCompletableItem;
            set
            {
                // Only a real change to a non-null entry inserts a button. Re-selecting the same
                // entry or clearing the selection does nothing.
                if (SetProperty(ref _selectedAutoCompletableItem, value) && value != null)
                {
                    // Any entry that is not a Cdt appearance ends an extension in progress, so
                    // CreateNewButton takes the general branch rather than the Cdt branch.
                    if (!(_selectedAutoCompletableItem.PaginationItem.Item is ICdtExtensionAppearanceModel))
                    {
                        CurrentExtension = null;
                    }

                    CreateNewButton();
                }
            }
        }

        public ICdtExtensionViewModel CurrentExtension
        {
            get => _currentExtension;
            set
            {
                if (SetProperty(ref _currentExtension, value))
                {
                    // Keeps the shown number in step with the extension, and sets it to null when
                    // the extension is cleared.
                    CurrentExtensionNumber = value?.ExtensionNumber;
                }
            }
        }

        public string CurrentExtensionNumber
        {
            get => _currentExtensionNumber;
            set => SetProperty(ref _currentExtensionNumber, value);
        }

        /// <summary>
        /// Wires up the commands and resolves the button connection manager lazily. The pagination
        /// service is not available until Init runs.
        /// </summary>
        public PaginationLayoutEditService(
            ILogService logService,
            IPbxManager pbxManager,
            INotificationService notificationService,
            IDialogService dialogService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ICdtManager cdtManager,
            IDynamicIntercomService dynamicIntercomService,
            IUIClickModeService uiClickModeService,
            IButtonBoardService buttonBoardService,
            IContainerProvider container,
            IApplicationSizeService applicationSizeService,
            ITraderProductTypeService productTypeService)
        {
            _logService = logService;
            _cdtManager = cdtManager;
            _dialogService = dialogService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _pbxManager = pbxManager;
            _notificationService = notificationService;
            _dynamicIntercomService = dynamicIntercomService;
            _uiClickModeService = uiClickModeService;
            _buttonBoardService = buttonBoardService;
            _applicationSizeService = applicationSizeService;
            _productTypeService = productTypeService;
            StartEditCommand = new DelegateCommand<IPage>(StartEdit);
            // The CompleteEditing command needs a boxed bool parameter, because the handler casts
            // it directly.
            CompleteEditingCommand = new DelegateCommand<object>(CompleteEditing);
            EnterEditModeCommand = new DelegateCommand(() => { SetEditMode(true); });
            UndoCommand = new DelegateCommand(Undo);
            ExitEditModeCommand = new DelegateCommand(ExitEditMode);
            CancelEditModeCommand = new DelegateCommand(CancelEditModel);
            AddPageCommand = new DelegateCommand(AddPage);
            DeletePageCommand = new DelegateCommand<IPage>(DeletePage);
            DeleteSelectedCommand = new DelegateCommand(DeletedSelected);
            CdtLineAppearanceRemoveCommand = new DelegateCommand<IPaginationItem>(RemoveCdtLineAppearance);
            // The connection manager is resolved through the container on first use instead of
            // being injected here.
            _buttonConnectionManager =
                new Lazy<IButtonConnectionManager>(() => container.Resolve<IButtonConnectionManager>());
            Instance = this;
        }

        /// <summary>
        /// Starts a page rename. The title is edited in EditingTitle, and the page keeps its name
        /// until CompleteEditing is called with true.
        /// </summary>
        private void StartEdit(IPage page)
        {
            EditingTitle = page.Name;
            EditingPage = page;
            IsEditing = true;
        }

        private void CompleteEditing(object obj)
        {
            // Any parameter that is not a bool makes this cast throw InvalidCastException.
            var isOkay = (bool)obj;

            if (isOkay)
            {
                EditingPage.Name = EditingTitle;
            }

            IsEditing = false;
            EditingPage = null;
            EditingTitle = string.Empty;

            // Only a confirmed rename republishes the pages. Unlike most other edits, the undo
            // snapshot is taken after the change, so it already holds the new name.
            if (isOkay)
            {
                _paginationService.UpdatePages(_paginationService.Pages.ToList(), null, _paginationService.FavoritePage);
                AddUndoStep();
            }
        }

        private void Undo()
        {
            // Does nothing when no snapshot has been recorded. The last entry performs the undo
            // with access to both the service and this object.
            if (UndoRedos.Any())
            {
                UndoRedos.Last().ExecuteUndo(_paginationService, this);
            }
        }

        private void DeletedSelected()
        {
            // Collects every item, on the favorite page and on regular pages, that is marked for
            // drag selection. These are the items the delete command acts on.
            var selectedForDeleteButtons = Pages.SelectMany(p => p.Items).
                                Where(p=>p is IDragDropPaginationItem item && item.IsSelectedForDrag).ToList();

            var hasCdtBoxOn = selectedForDeleteButtons.Any(p => p.Item is ICdtBoxOnDialPadItem);

            // A single Box-On item blocks the whole deletion, and Reset on the item handler clears
            // the selection.
            if (hasCdtBoxOn)
            {
                _notificationService.Publish("Box-On buttons cannot be deleted from layout. To remove, disconnect call via right-click menu", NotificationLevel.Warning);
                _itemHandler.Reset();
                return;
            }

            DeletedSelectedButtons(selectedForDeleteButtons);
        }

        private void DeletePage(IPage pageForDeletion)
        {
            // Only blank pages can be deleted. For a page with content, the labels and call types
            // of its non-blank, non-float items are logged and nothing is changed.
            if (!pageForDeletion.IsBlank)
            {
                _notificationService.Publish("Page selected for deletion is not empty", NotificationLevel.Error);

                _logService.Error("User tried to delete non empty page. Buttons: " +
                    string.Join(", ", pageForDeletion.Items.Where(x => !x.IsBlank && !x.IsFloat)
                    .Select(x => $"{x.Item.ButtonLabel} - {((ICallType)x.Item).CallType}").ToList()));

                return;
            }

            // The snapshot is taken before the page is removed, so Undo can bring the page back.
            AddUndoStep();

            var pages = _paginationService.Pages.ToList();
            pages.Remove(pageForDeletion);
            _paginationService.UpdatePages(pages, null, _paginationService.FavoritePage);
        }

        private void AddPage()
        {
            AddUndoStep();

            // New pages are inserted directly after PageOne. For example, if PageOne sits at index
            // 2, the new page goes to index 3. If PageOne is not in the list, IndexOf returns −1
            // and the page goes first.
            var newPage = Page.CreateBlankPage(PaginationService.SpacesPerPage, this);

            var tempPageList = _paginationService.Pages.ToList();

            var pageNumber = tempPageList.IndexOf(_paginationService.PageOne) + 1;

            tempPageList.Insert(pageNumber, newPage);

            _paginationService.UpdatePages(tempPageList, null, _paginationService.FavoritePage);
        }

        /// <summary>
        /// Saves the layout and ends edit mode. The diffs are computed first, while _originalJson
        /// still holds the snapshot, because SetEditMode(false) clears it. Connections are
        /// unsubscribed or deleted only after SaveAsync returns true. On failure, edit mode stays
        /// on and nothing is unsubscribed.
        /// </summary>
        private async void ExitEditMode()
        {
            var modifiedItems = GetModifiedItems();
            var originalItems = GetOriginalItems();

            var deletedItems = FindDeletedItems().ToList();
            var deletedCdtItems = FindDeletedCdtItems(originalItems, modifiedItems);
            var addedCdtExtensions = FindAddedCdtExtensions(originalItems, modifiedItems).ToList();

            // Confirmation is asked only when connections would be removed. The dialog shows the
            // combined count of both kinds, and any answer other than yes returns while still in
            // edit mode.
            if (deletedItems.Any() || deletedCdtItems.Count > 0)
            {
                if (_dialogService.ShowDialog("Delete Confirmation",
                                      $"There are ({deletedItems.Count + deletedCdtItems.Count}) connections which will be permanently removed from your page layout."
                                      + Environment.NewLine 
                                      + "Once these are removed, the connections will need to be added from the Manage Connections page. Do you want to continue?", DialogType.YesNo) != true)
                {
                    return;
                }
            }

            if (await _paginationService.SaveAsync(_paginationService.Pages.ToList()))
            {
                await DeleteConnectionsAsync(deletedItems);

                UnsubscribeCdtExtensions(deletedCdtItems);

                SubscribeToNewCdtExtensions(addedCdtExtensions);

                _notificationService.Publish("Layout update successful");

                // Leaving edit mode here clears the snapshot and the undo history, as done in the
                // IsEditingMode setter.
                SetEditMode(false);

                // Rebuilds the service's Items from float buttons, then non-float, non-blank
                // favorite items, then non-blank items on every page. Union drops items that
                // appear more than once.
                var floatButtons = _paginationService.Items.Where(i => i.IsFloat).ToList();

                _paginationService.Items = new ObservableCollection<IPaginationItem>(
                    floatButtons.Union(
                        _paginationService.FavoritePage.Items.Where(i => !i.IsFloat && !i.IsBlank)
                            .Union(_paginationService.Pages.SelectMany(p =>
                                p.Items.Where(i => !i.IsBlank).Select(i => i)))));

                // The button board is refreshed only when Cdt extensions were added or removed, or
                // when a Cdt speed dial was deleted.
                if (deletedCdtItems.Any() || addedCdtExtensions.Any() || deletedItems.Any(d => d.Item is ICdtSpeedDialViewModel))
                {
                    _buttonBoardService.RefreshSetting();
                }
            }
            else
            {
                _notificationService.Publish("An error occured while saving the Layout.", NotificationLevel.Error);
            }
        }

        private IList<IPaginationItem> GetOriginalItems()
        {
            // The Cdt appearance items saved in the snapshot, including those on the favorite
            // page.
            var originalPages = ToPages(_originalJson);
            originalPages.Add(ToFavoritePage(_originalJson));

            return originalPages.SelectMany(p => p.Items).Where(p => p.Item is ICdtExtensionAppearanceModel).ToList();
        }

        private IList<IPaginationItem> GetModifiedItems()
        {
            // Cdt appearance items currently placed on pages. Float items are left out here, but
            // the snapshot side does not filter them.
            return Pages.SelectMany(p => p.Items).Where(p => !p.IsFloat && p.Item is ICdtExtensionAppearanceModel).ToList();
        }

        private void SubscribeToNewCdtExtensions(IList<ICdtExtensionViewModel> addedCdtExtensions)
        {
            // Extensions are marked as provisioned before they are subscribed.
            addedCdtExtensions.ForEach(x => x.UpdateProvisionedStatus(true));

            // The general preference chooses between one batch call and a separate Subscribe call
            // per extension.
            if (_userPreferenceCacheService.General.EnableSubscribeOpt)
            {
                _cdtManager.SubscribeToExtensionsBatch(addedCdtExtensions);
            }
            else
            {
                foreach (var cdtExtensionViewModel in addedCdtExtensions)
                {
                    cdtExtensionViewModel.Subscribe();
                }
            }
        }

        private void UnsubscribeCdtExtensions(IList<IPaginationItem> deletedCdtItems)
        {
            if (!deletedCdtItems.Any())
            {
                return;
            }

            // Reduces the removed appearances to distinct extension view models. For example,
            // three removed appearances that belong to two extensions yield two entries.
            var extensions = deletedCdtItems
                .Select(x => x.Item as ICdtExtensionAppearanceModel)
                .ToList()
                .GroupBy(model => model.ExtensionViewModel, x => x.ExtensionViewModel)
                .Select(x => x.First()).ToList();

            // The provisioned flag is cleared before the single unsubscribe call for all the
            // affected extensions.
            extensions.ForEach(x => x.UpdateProvisionedStatus(false));

            _cdtManager.UnSubscribe(extensions);
        }

        private void CancelEditModel()
        {
            // With no recorded undo step there is nothing to restore, so edit mode ends without
            // asking.
            if (UndoRedos.Any())
            {
                if (_dialogService.ShowDialog("Unsaved Changes", "Exit edit mode without saving changes?", DialogType.YesNo) != true)
                {
                    return;
                }

                // Restores the regular pages from the snapshot. The favorite page is rebuilt
                // separately by GetFavoritePage.
                var originalPages = ToPages(_originalJson);
                var favoritePageModel = GetFavoritePage();
                _paginationService.UpdatePages(originalPages, null, favoritePageModel);
            }

            SetEditMode(false);
        }
      
        private void CreateCdtItems(IConnectionPage connectionPage, IList<IPage> pages)
        {
            IPage page;
            // The blank entry stands for a page that does not exist yet. A new blank page is
            // created and appended to the given list.
            if (connectionPage is BlankConnectionPage)
            {
                page = Page.CreateBlankPage(PaginationService.SpacesPerPage, this);
                pages.Add(page);
            }
            else
            {
                page = connectionPage.Page;
            }

            CreateCdtItems(pages, page);
        }

        private void CreateCdtItems(IList<IPage> pages, IPage page)
        {
            // Closes any open picker, lets the service place the extension's appearances on the
            // page, then recounts placements and refreshes the picker state.
            ClearCdtAppearanceMenu();
            _paginationService.AddExtensionToLayout(CurrentExtension, page);
            CalculateCdtLineAppearances();
            Refresh();
        }

        /// <summary>
        /// Puts the autocomplete entry, or the next appearance of the extension in progress, into
        /// the slot held in _currentItem. The favorite page is searched as well.
        /// </summary>
        public void CreateNewButton()
        {
            var pageAdapter = Pages.FirstOrDefault(p => p.Items.Contains(_currentItem));

            var currentItemIndex = pageAdapter.Items.IndexOf(_currentItem);

            // Returns when the slot is not on any page's item list.
            if (currentItemIndex == -1)
            {
                return;
            }

            // Cdt branch: the picked entry is a Cdt appearance, or an extension is already being
            // placed and each further call places its next appearance.
            if (_selectedAutoCompletableItem?.PaginationItem.Item is ICdtExtensionAppearanceModel || CurrentExtension != null)
            {
                if (_selectedAutoCompletableItem?.PaginationItem.Item is ICdtExtensionAppearanceModel modelCdt)
                {
                    CurrentExtension = modelCdt.ExtensionViewModel;
                }

                // Takes the appearance that the extension's GetNextAppearance returns for the
                // current pages.
                var paginationItem = new PaginationItem(CurrentExtension.GetNextAppearance(Pages), this);

                pageAdapter.InsertNewItem(currentItemIndex, paginationItem);
                CalculateCdtLineAppearances();
                _paginationService.RefreshCdtLineAppearances(Pages);

                // GetNextAppearance is called again after the insert, so the picker stays open on
                // the new item only while another appearance remains to place.
                SetCdtAppearanceMenu(pageAdapter.Items[currentItemIndex], CurrentExtension.GetNextAppearance(Pages) != null);
            }
            else
            {
                // Pbx extension appearances take the extension's next appearance and then reorder
                // the line appearances to match.
                if (_selectedAutoCompletableItem?.PaginationItem.Item is IPbxExtensionAppearanceViewModel model)
                {
                    var paginationItem = new PaginationItem(model.ExtensionViewModel.GetNextAppearance(Pages), this);

                    pageAdapter.InsertNewItem(currentItemIndex, paginationItem);
                    CalculateAppearanceInstances();
                    RefreshLineAppearances(Pages);
                    // The adapter now refers to the placed item, so later lookups find this
                    // placement.
                    _selectedAutoCompletableItem.PaginationItem = paginationItem;
                }
                else
                {
                    // An entry already placed elsewhere is removed from the first page that holds
                    // the same underlying item. A plain connection therefore ends up in one slot
                    // only.
                    if (_selectedAutoCompletableItem?.Status == PaginationItemModificationStatus.Assigned)
                    {
                        //if button is already added somewhere else
                        var lookForAddedButtons =
                            Pages.FirstOrDefault(p =>
                                p.Items.Any(x => x.Item == _selectedAutoCompletableItem.PaginationItem.Item));

                        //Remove from other page, we'll add it here
                        if (lookForAddedButtons is { })
                        {
                            var button = lookForAddedButtons.Items.First(p =>
                                p.Item == _selectedAutoCompletableItem.PaginationItem.Item);
                            lookForAddedButtons.DeleteItem(button);
                        }
                    }

                    var paginationItem = new PaginationItem(_selectedAutoCompletableItem.PaginationItem.Item, this);
                    pageAdapter.InsertNewItem(currentItemIndex, paginationItem);
                    // Marks the entry as assigned to this page. UpdateItemStatus ignores
                    // appearance types, whose status comes from the Calculate methods.
                    UpdateItemStatus(pageAdapter, _selectedAutoCompletableItem, PaginationItemModificationStatus.Assigned);
                    _selectedAutoCompletableItem.PaginationItem = paginationItem;
                }
            }

            // The snapshot is taken after the insertion, and then the service republishes the
            // pages.
            AddUndoStep();
            _paginationService.UpdatePages(_paginationService.Pages.ToList(), null, _paginationService.FavoritePage);
            Refresh();
        }

        public void AppendDragSource<T>(T item) where T : IDragDropItem
        {
            // The handler is chosen by the kind of item. Other kinds keep the current handler, and
            // the append call is skipped when that handler does not accept T.
            if (item is IDragDropPage)
            {
                Handler = _pageHandler;
            }
            else if (item is IDragDropPaginationItem)
            {
                Handler = _itemHandler;
            }

            (Handler as IDragDropHandler<T>)?.AppendDragSource(item);
        }

        public void RemoveDragSource<T>(T item) where T : IDragDropItem
        {
            (Handler as IDragDropHandler<T>)?.RemoveDragSource(item);
        }

        public void StartDrag<T>(IDragInfo dragInfo, T item) where T : IDragDropItem
        {
            // These checks use IPage and IPaginationItem, while AppendDragSource checks the
            // drag-drop interfaces.
            if (item is IPage)
            {
                Handler = _pageHandler;
            }
            else if (item is IPaginationItem)
            {
                Handler = _itemHandler;
            }

            (Handler as IDragDropHandler<T>)?.StartDrag(item, dragInfo);
        }

        public void DragOver<T>(IDropInfo dropInfo, T item) where T : IDragDropItem
        {
            // Drag data of any other type is ignored.
            if (!(dropInfo.Data is DragDropData data))
            {
                return;
            }

            if (data.DragDropMode == DragDropMode.Page)
            {
                // During a page drag, hovering over a button counts as hovering over the regular
                // page that contains it.
                if (item is IDragDropPaginationItem paginationItem)
                {
                    var page = _paginationService.Pages.First(x => x.Items.Contains(paginationItem));
                    (Handler as IDragDropHandler<T>)?.DragOver((T)page, dropInfo);
                }
                else
                {
                    (Handler as IDragDropHandler<T>)?.DragOver(item, dropInfo);
                }
            }
            else if (data.DragDropMode == DragDropMode.Item)
            {
                (Handler as IDragDropHandler<T>)?.DragOver(item, dropInfo);
            }
        }

        public void Init(IPaginationService paginationService)
        {
            // The service and both handlers are created only on the first call. Every call starts
            // a new undo list and makes the item handler active.
            if (_paginationService == null)
            {
                _paginationService = paginationService;
                _pageHandler = new PageDragDropHandler(_paginationService, this);
                _itemHandler = new PaginationItemDragDropHandler(_paginationService, _notificationService, this);
            }

            UndoRedos = new ObservableCollection<IUndoRedo>();
            Handler = _itemHandler;
        }

        public string SerializePages()
        {
            // The snapshot holds the regular pages in order, then the favorite page, and stores
            // only Id, IsBlank and IsFloat for each item. Restoring relies on EditPage.ToPage to
            // turn ids back into items.
            return JsonConvert.SerializeObject(ToEditPages());
        }

        private List<EditPage> ToEditPages()
        {
            List<EditPage> editPages = new List<EditPage>();

            foreach (var page in _paginationService.Pages)
            {
                var editPage = CreateEditPage(page);
                editPages.Add(editPage);
            }
            editPages.Add(CreateEditPage(_paginationService.FavoritePage));

            return editPages;
        }

        private EditPage CreateEditPage(IPage page)
        {
            var editPage = new EditPage
            {
                IsFavorite = page.IsFavorite,
                Name = page.Name,
                Items = new List<EditPaginationItem>()
            };

            foreach (var item in page.Items)
            {
                editPage.Items.Add(
                    new EditPaginationItem
                    {
                        Id = item.Id,
                        IsBlank = item.IsBlank,
                        IsFloat = item.IsFloat
                    });
            }

            return editPage;
        }

        public ObservableCollection<IPage> ToPages(string json)
        {
            var editPages = JsonConvert.DeserializeObject<List<EditPage>>(json);
            var pages = new ObservableCollection<IPage>();

            // Favorite entries are skipped here. ToFavoritePage reads them separately.
            foreach (var editPage in editPages.Where(p => !p.IsFavorite))
            {
                pages.Add(editPage.ToPage(this, _paginationService));
            }

            return pages;
        }

        public IPage ToFavoritePage(string json)
        {
            var editPages = JsonConvert.DeserializeObject<List<EditPage>>(json);
            var favoritePage = editPages.FirstOrDefault(p => p.IsFavorite);
            // Returns null when the snapshot has no favorite entry.
            return favoritePage?.ToPage(this, _paginationService);
        }

        public void Drop()
        {
            // The snapshot is taken before the drop, so Undo returns to the layout from before the
            // drag.
            AddUndoStep();
            var result = Handler.Drop(this);
            var allPages = Pages;
            // Line appearances are reordered on the pre-drop page list, before the service
            // receives the handler's result. LoadPageData then rebuilds the adapters for the new
            // layout.
            RefreshLineAppearances(allPages);
            _paginationService.RefreshCdtLineAppearances(allPages);
            _paginationService.UpdatePages(result.Pages, result.PageOne, _paginationService.FavoritePage);
            LoadPageData();
            Refresh();
        }

        private void RefreshLineAppearances(IList<IPage> allPages)
        {
            // Runs only for the dial plan product checked here. For any other product, this method
            // returns at once.
            if (_userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.Cisco)
            {
                return;
            }

            foreach (var extension in _pbxManager.Extensions)
            {
                if (_pbxManager.IsCisco)
                {
                    // In this branch, the extension's appearance items are taken in AllItems order
                    // and written into the slots that hold that extension's appearances, page by
                    // page and slot by slot. For example, slots that hold B then A become A then B
                    // when AllItems lists A first.
                    int index = 0;
                    var charlotteAppearances =
                        _paginationService.AllItems.Where(p =>
                            p.Item is IPbxExtensionAppearanceViewModel
                            && ((IPbxExtensionAppearanceViewModel)p.Item).ExtensionViewModel == extension).ToList();
                    if (charlotteAppearances.Any())
                    {
                        foreach (var page in allPages.Where(p =>
                            p.Items.Any(x =>
                                x.Item is IPbxExtensionAppearanceViewModel viewModel &&
                                viewModel.ExtensionViewModel == extension)))
                        {
                            for (var i = 0; i < page.Items.Count; i++)
                            {
                                if (page.Items[i].Item is IPbxExtensionAppearanceViewModel model && model.ExtensionViewModel == extension)
                                {
                                    var item = charlotteAppearances[index];
                                    page.Items[i] = item;
                                    index++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    var allAppearances = allPages
                        .SelectMany(p => p.Items)
                        .Distinct()
                        .Where(p => p.Item is IPbxExtensionAppearanceViewModel viewModel && viewModel.ExtensionViewModel == extension)
                        .Select(p => p.Item)
                        .ToList()
                        .OfType<IPbxExtensionAppearanceViewModel>()
                        .ToList();

                    // In this branch, the extension reorders its appearances to match the order in
                    // which they appear across the pages.
                    extension.ReOrderLineAppearances(allAppearances);
                }
            }
        }

        private void AddUndoStep()
        {
            // Records the current layout as an undo step with an empty redo part.
            var json = SerializePages();
            var redoStep = string.Empty;
            UndoRedos.Add(new UndoRedo(json, redoStep));
        }

        private void SetEditMode(bool enterEditMode)
        {
            if (enterEditMode)
            {
                // Entering edit mode switches the click mode to Normal and logs a usage event
                // before the mode setter takes the snapshot.
                _uiClickModeService.ChangeMode(UIClickMode.Normal);
                _logService.Kpi("Edit Mode function used");
            }

            IsEditingMode = enterEditMode;

            // Adapters and the picker pages are loaded only after the setter has run, and only
            // when edit mode was entered.
            if (IsEditingMode)
            {
                LoadPageData();
                SetupCdtLineAppearancePages();
            }
        }

        public void SetCurrentItem(IPaginationItem paginationItem)
        {
            // Called by the view before a new button is chosen, to mark the slot it will fill.
            _currentItem = paginationItem;
        }

        private void SetupCdtLineAppearancePages()
        {
            // The appearance picker is built only for the Cdt dial plan product.
            if (_userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.Cdt)
            {
                return;
            }

            CdtLineAppearancePages =
                new ObservableCollection<IConnectionPage>(_paginationService.GetCurrentSelectablePages());

            // The list is the placeholder at index 0, the favorite page at index 1, the service's
            // selectable pages, and a final blank entry for a new page. That entry can be selected
            // only while the page count is below MaximumPages.
            CdtLineAppearancePages.Insert(0, new BlankConnectionPage
            {
                Name = "-- Select a Page --"
            });

            CdtLineAppearancePages.Insert(1, new FavoriteConnectionPage(_paginationService.FavoritePage));
            CdtLineAppearancePages.Add(new BlankConnectionPage
            {
                IsSelectable = _applicationSizeService.MaximumPages > _paginationService.Pages.Count()
            });

            // Selecting the placeholder resets the picker without placing anything, because the
            // setter ignores index 0.
            SelectedCdtAppearancePage = CdtLineAppearancePages.First();
        }

        public void LoadPageData()
        {
            AllPaginationItems = new ObservableCollection<IPaginationItemAdapter>();

            // Pairs each item on every page, favorite page included, with that page's number.
            var allPagesWithItems = Pages.SelectMany(p => p.Items, (pageAdapter, paginationItemAdapter) =>
                new { PageNumber = pageAdapter.Number, PaginationItem = paginationItemAdapter }).ToList();

            // Sorting by descending booleans puts matching items first, so the list runs through
            // the call types in the order written and ends alphabetically by label within each
            // group.
            foreach (var paginationItem in _paginationService.AllItems
                .OrderByDescending(s => s.Item.CallType == CallType.Local)
                .ThenByDescending(s => s.Item.CallType == CallType.Classic)
                .ThenByDescending(s => s.Item.CallType == CallType.DynamicIntercom)
                .ThenByDescending(s => s.Item.CallType == CallType.Webcast)
                .ThenByDescending(s => s.Item.CallType == CallType.Intercom)
                .ThenByDescending(s => s.Item is IPbxExtensionAppearanceViewModel)
                .ThenByDescending(s => s.Item is IPbxSpeedDialViewModel)
                .ThenByDescending(s => s.Item is ICdtExtensionAppearanceModel)
                .ThenByDescending(s => s.Item is ICdtSpeedDialViewModel)
                .ThenByDescending(s => s.Item.CallType == CallType.Cdt)
                .ThenByDescending(s => s.Item.CallType == CallType.Group)
                .ThenBy(s => s.Item.ButtonLabel))
            {
                var item = paginationItem.Item;

                if (item is IPbxExtensionAppearanceViewModel lineAppearanceViewModel)
                {
                    var availablePage = allPagesWithItems.FirstOrDefault(p=>p.PaginationItem.Item == lineAppearanceViewModel);
                    // Only the first appearance met for each Pbx extension gets an adapter, so the
                    // list shows each extension once. The page number comes from where that
                    // particular appearance is placed, and is 0 when it is not placed.
                    if (!AllPaginationItems.Any(p => p.PaginationItem.Item is IPbxExtensionAppearanceViewModel
                                                    && Equals(((IPbxExtensionAppearanceViewModel)p.PaginationItem.Item).ExtensionViewModel, lineAppearanceViewModel.ExtensionViewModel)))
                    {
                        var adapter = new PaginationItemAdapter(paginationItem, availablePage?.PageNumber ?? 0, availablePage == null ? PaginationItemModificationStatus.Unassigned : PaginationItemModificationStatus.Assigned);
                        AllPaginationItems.Add(adapter);
                    }
                }
                else if (item is ICdtExtensionAppearanceModel extensionAppearanceModel)
                {
                    // For Cdt extensions, only the appearance with InstanceId 1 represents the
                    // extension. The page found is any page holding any appearance of that
                    // extension.
                    if (extensionAppearanceModel.InstanceId != 1)
                    {
                        continue;
                    }

                    var availablePage = allPagesWithItems.FirstOrDefault(p => p.PaginationItem.Item is ICdtExtensionAppearanceModel model && model.ExtensionViewModel == extensionAppearanceModel.ExtensionViewModel);

                    var adapter = new PaginationItemAdapter(paginationItem, availablePage?.PageNumber ?? 0, availablePage == null ? PaginationItemModificationStatus.Unassigned : PaginationItemModificationStatus.Assigned);
                    AllPaginationItems.Add(adapter);
                }
                else if (item is IGroupDialPadItem)
                {
                    // Group items are listed only when the current product type allows broadcast
                    // groups.
                    if (!_productTypeService.CurrentProductType.AllowBroadcastGroups)
                    {
                        continue;
                    }
                    var availablePage = allPagesWithItems.FirstOrDefault(p =>p.PaginationItem.Item == item);

                    var adapter = new PaginationItemAdapter(paginationItem, availablePage?.PageNumber ?? 0, availablePage == null ? PaginationItemModificationStatus.Unassigned : PaginationItemModificationStatus.Assigned);
                    AllPaginationItems.Add(adapter);
                }
                else
                {
                    var availablePage = allPagesWithItems.FirstOrDefault(p => p.PaginationItem.Item == item);

                    var adapter = new PaginationItemAdapter(paginationItem, availablePage?.PageNumber ?? 0, availablePage == null ? PaginationItemModificationStatus.Unassigned : PaginationItemModificationStatus.Assigned);
                    AllPaginationItems.Add(adapter);
                }
            }

            // Both recalculations return at once unless the dial plan product matches the one each
            // of them handles.
            CalculateAppearanceInstances();
            CalculateCdtLineAppearances();
        }

        private void CalculateAppearanceInstances()
        {
            if (_userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.Cisco)
            {
                return;
            }

            // Counts placements only on pages that are not blank, and CalculateCdtLineAppearances
            // does the same.
            var paginatedItems = Pages.Where(p => !p.IsBlank).SelectMany(p => p.Items).ToList();
            foreach (var itemAdapter in AllPaginationItems.Where(p => p.PaginationItem.Item is IPbxExtensionAppearanceViewModel))
            {
                if (itemAdapter.PaginationItem.Item is IPbxExtensionAppearanceViewModel extensionAppearanceViewModel)
                {
                    // Non-float placements of this extension. For example, when NumberOfAppearance
                    // is 4, the adapter stays selectable with 3 placed and stops being selectable
                    // with 4 placed.
                    var extensionCount = paginatedItems.Count(p =>
                        !p.IsFloat && p.Item is IPbxExtensionAppearanceViewModel model &&
                        Equals(model.ExtensionViewModel, extensionAppearanceViewModel.ExtensionViewModel));

                    // The distinct numbers of the pages that hold any appearance of the extension.
                    itemAdapter.LineAppearancePages = Pages.Where(p => p.Items.Any(x =>
                            x.Item is IPbxExtensionAppearanceViewModel viewModel &&
                            viewModel.ExtensionViewModel == extensionAppearanceViewModel.ExtensionViewModel))
                        .Select(p => p.Number).Distinct().ToList();

                    itemAdapter.IsSelectable = extensionAppearanceViewModel.ExtensionViewModel.Extension
                            .NumberOfAppearance >
                        extensionCount;
                }
            }
        }

        private void CalculateCdtLineAppearances()
        {
            if (_userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.Cdt)
            {
                return;
            }

            var paginatedItems = Pages.Where(p => !p.IsBlank).SelectMany(p => p.Items).ToList();
            foreach (var itemAdapter in AllPaginationItems.Where(p => p.PaginationItem.Item is ICdtExtensionAppearanceModel))
            {
                if (itemAdapter.PaginationItem.Item is ICdtExtensionAppearanceModel extensionAppearanceModel)
                {
                    // For example, an extension with 2 appearances and none placed is Unassigned
                    // and selectable. With both placed it becomes Assigned and is no longer
                    // selectable.
                    var extensionCount = paginatedItems.Count(p =>
                        !p.IsFloat && p.Item is ICdtExtensionAppearanceModel model &&
                        Equals(model.ExtensionViewModel, extensionAppearanceModel.ExtensionViewModel));

                    itemAdapter.LineAppearancePages = Pages.Where(p => p.Items.Any(x =>
                            x.Item is ICdtExtensionAppearanceModel viewModel &&
                            viewModel.ExtensionViewModel == extensionAppearanceModel.ExtensionViewModel))
                        .Select(p => p.Number).Distinct().ToList();

                    itemAdapter.IsSelectable = extensionAppearanceModel.ExtensionViewModel.Appearances
                            .Count() >
                        extensionCount;
                    itemAdapter.Status = extensionCount == 0
                        ? PaginationItemModificationStatus.Unassigned
                        : PaginationItemModificationStatus.Assigned;
                }
            }
        }

        private void UpdateItemStatus(IPage page, IPaginationItemAdapter selectedItem, PaginationItemModificationStatus status = PaginationItemModificationStatus.Unassigned)
        {
            // Appearance adapters are skipped, because their status is derived from placement
            // counts instead.
            if (selectedItem == null || selectedItem.PaginationItem.Item is IPbxExtensionAppearanceViewModel || selectedItem.PaginationItem.Item is ICdtExtensionAppearanceModel)
            {
                return;
            }

            var itemAdapter = AllPaginationItems.FirstOrDefault(p => p.GetId() == selectedItem.GetId());
            if (itemAdapter != null)
            {
                // 0 means not placed and −1 means the favorite page. Any other value is the page's
                // own number.
                itemAdapter.PageNumber = page == null ? 0 : (page.IsFavorite ? -1 : page.Number);
                itemAdapter.Status = status;
            }
        }

        public void UpdateDeleteSelection()
        {
            // Counts the items marked for drag selection on all pages. The view uses the count to
            // label the delete action.
            SelectedButtons = Pages.SelectMany(p => p.Items)
                .OfType<IDragDropPaginationItem>().Count(p => p.IsSelectedForDrag);
        }
        private void DeletedSelectedButtons(List<IPaginationItem> selectedForDeleteButtons)
        {
            // The presence of any multicast client cancels the whole deletion and clears the
            // selection.
            if (selectedForDeleteButtons.Count(p => p.Item is IMulticastClient) > 0)
            {
                _notificationService.Publish("Audio broadcast and Hoots cannot be deleted from your page layout. Please reassign to another button position to provision a new button", NotificationLevel.Warning);
                _itemHandler.Reset();
                return;
            }

            // The Cdt extensions touched by the selection. Their appearances are removed all
            // together or not at all.
            var toBeDeletedAppearanceInstances = selectedForDeleteButtons.Select(p => p.Item).OfType<ICdtExtensionAppearanceModel>().Select(a => a.ExtensionViewModel).Distinct().ToList();
            if (toBeDeletedAppearanceInstances.Any())
            {
                var extensionNumbers = string.Join(", ", toBeDeletedAppearanceInstances.Select(e => e.ExtensionNumber));

                // A null dialog result counts as no.
                if (_dialogService.ShowDialogDeleteCdtLa("Remove All Line Appearances",
                    "An extension must have all appearances provisioned to your layout in order to work. Deleting one appearance requires all other appearances to also be deleted. By proceeding with this action, all line appearances for",
                    $"extension(s) {extensionNumbers}",
                    "will be removed from your layout. Would you like to continue?") ?? false)
                {
                    // Adds every appearance of the affected extensions that was not selected,
                    // looked up in the service's AllItems.
                    foreach (var app in toBeDeletedAppearanceInstances.SelectMany(x => x.Appearances))
                    {
                        if (!selectedForDeleteButtons.Any(p => p.Item == app))
                        {
                            var paginationItem = _paginationService.AllItems.FirstOrDefault(p => p.Item == app);

                            if (paginationItem != null)
                            {
                                selectedForDeleteButtons.Add(paginationItem);
                            }
                        }
                    }
                }
                else
                {
                    // Declining keeps the rest of the deletion but drops every Cdt appearance from
                    // it.
                    selectedForDeleteButtons = selectedForDeleteButtons.Where(p => !(p.Item is ICdtExtensionAppearanceModel)).ToList();
                }
            }

            // When nothing is left to delete, the selection is cleared and no undo step is
            // recorded.
            if (selectedForDeleteButtons.Count == 0)
            {
                _itemHandler.Reset();
                return;
            }

            AddUndoStep();

            foreach (var selectedForDeleteButton in selectedForDeleteButtons)
            {
                var page = Pages.FirstOrDefault(p => p.Items.Contains(selectedForDeleteButton));
                if (page == null)
                {
                    // Appearances that are not placed on any page have nothing to remove from
                    // the layout.
                    continue;
                }

                var itemIndex = page.Items.IndexOf(selectedForDeleteButton);
                if (itemIndex == -1)
                {
                    // If an item is not found on its page, the method stops here, after the undo step
                    // was recorded and earlier items were deleted; Reset, UpdatePages and Refresh
                    // are skipped.
                    return;
                }

                page.DeleteItem(selectedForDeleteButton);

                // The matching adapter goes back to Unassigned with page number 0.
                var allItems = AllPaginationItems.FirstOrDefault(p => p.PaginationItem.Item == selectedForDeleteButton.Item);
                if (allItems != null)
                {
                    UpdateItemStatus(null, allItems, PaginationItemModificationStatus.Unassigned);
                }
            }

            // Pbx appearances take precedence. The Cdt recount runs only when the selection has no
            // Pbx appearance.
            if (selectedForDeleteButtons.Any(p => p.Item is IPbxExtensionAppearanceViewModel))
            {
                CalculateAppearanceInstances();
                RefreshLineAppearances(Pages);
            }
            else if (selectedForDeleteButtons.Any(p => p.Item is ICdtExtensionAppearanceModel))
            {
                // Only the first Cdt extension in the selection is checked. It stays the current
                // extension while any of its non-float appearances remain on a page, and is
                // cleared otherwise.
                ICdtExtensionViewModel extension = (selectedForDeleteButtons.First(p => p.Item is ICdtExtensionAppearanceModel).Item as ICdtExtensionAppearanceModel).ExtensionViewModel;

                CurrentExtension = Pages.SelectMany(p => p.Items)
                .Any(x => x.Item is ICdtExtensionAppearanceModel model && model.ExtensionViewModel == extension && !x.IsFloat) ?
                extension : null;

                CalculateCdtLineAppearances();
                _paginationService.RefreshCdtLineAppearances(Pages);
            }
            
            // Clears the selection, republishes the pages, then refreshes the picker state.
            _itemHandler.Reset();
            _paginationService.UpdatePages(_paginationService.Pages.ToList(), null, _paginationService.FavoritePage);
            Refresh();
        }

        private void Refresh()
        {
            // Adding is enabled only when the favorite page holds more than 2 float items, that is
            // 3 or more. CheckFavoritePageForMinimumFloats uses this flag.
            AddNewButtonEnabled = _paginationService.FavoritePage.Items.Count(p => p.IsFloat) > 2;
            // Runs while CurrentExtension is still set, before IsCdtAppearancesAvailable may clear
            // it.
            CdtAppearancePageSelectionMode = CheckPageSpaces();
            IsCdtLineAppearanceMode = IsCdtAppearancesAvailable();
            SetupCdtLineAppearancePages();
        }

        private bool IsCdtAppearancesAvailable()
        {
            // Has a side effect: when the extension has no appearance left to place,
            // CurrentExtension is cleared, which also clears the shown number.
            if (CurrentExtension?.GetNextAppearance(Pages) != null)
            {
                return true;
            }

            CurrentExtension = null;
            return false;
        }

        private IEnumerable<IPaginationItem> FindDeletedItems()
        {
            // Non-Cdt connections whose adapters ended up Unassigned. Cdt appearances are tracked
            // through FindDeletedCdtItems instead.
            var unAssignedList = AllPaginationItems
                                    .Where(allItems => !(allItems.PaginationItem.Item is ICdtExtensionAppearanceModel) && allItems.Status == PaginationItemModificationStatus.Unassigned)
                                    .Select(allItems => allItems.PaginationItem).ToList();

            // Returns early without reading the snapshot when nothing is unassigned.
            if (unAssignedList.Count == 0)
            {
                return Enumerable.Empty<IPaginationItem>();
            }

            var originalPages = ToPages(_originalJson);
            originalPages.Add(ToFavoritePage(_originalJson));

            // Keeps snapshot items that were real buttons, neither blank nor float, and match an
            // unassigned item by ==.
            return originalPages.SelectMany(p => p.Items).Where(paginationItem => !paginationItem.IsBlank && !paginationItem.IsFloat && unAssignedList.Any(unAssignedItem => unAssignedItem == paginationItem)).ToList();
        }

        private IList<IPaginationItem> FindDeletedCdtItems(IEnumerable<IPaginationItem> originalItems, IEnumerable<IPaginationItem> modifiedItems)
        {
            // An original item counts as deleted when every modified item is a Cdt appearance with
            // a different C9RefNum. With no modified items, All is true, so every original item
            // counts as deleted.
            return originalItems.Where(originalItem =>
                modifiedItems.All(p => p.Item is ICdtExtensionAppearanceModel model && model.C9RefNum != (originalItem.Item as ICdtExtensionAppearanceModel)?.C9RefNum))
                .ToList();
        }

        private IEnumerable<ICdtExtensionViewModel> FindAddedCdtExtensions(IEnumerable<IPaginationItem> originalItems, IEnumerable<IPaginationItem> modifiedItems)
        {
            // The mirror check: with no original items, every modified item counts as added.
            var addedWebSocketItems = modifiedItems.Where(modifiedItem =>
                    originalItems.All(p => p.Item is ICdtExtensionAppearanceModel model && model.C9RefNum != (modifiedItem.Item as ICdtExtensionAppearanceModel)?.C9RefNum))
                .ToList();

            if (!addedWebSocketItems.Any())
            {
                return new List<ICdtExtensionViewModel>();
            }

            // Reduced to distinct extension view models, so each extension is subscribed once.
            return addedWebSocketItems.Select(x => x.Item as ICdtExtensionAppearanceModel)
                .Select(model => model?.ExtensionViewModel)
                .GroupBy(x => x)
                .Select(x => x.First()).ToList();
        }

        private async Task DeleteConnectionsAsync(IEnumerable<IPaginationItem> deletedList)
        {
            foreach (var paginationItem in deletedList)
            {
                // Pending items are only dropped from AllItems, without calling any service.
                if (paginationItem.Item.IsPending)
                {
                    _paginationService.AllItems.Remove(paginationItem);
                    continue;
                }

                switch (paginationItem.Item.CallType)
                {
                    case CallType.Local:
                    case CallType.Classic:
                        await _buttonConnectionManager.Value.Unsubscribe(paginationItem.Id);
                        break;
                    case CallType.Webcast:
                        await _buttonConnectionManager.Value.Unsubscribe(paginationItem.Id);
                        break;
                    case CallType.DynamicIntercom:
                        if (paginationItem.Item is ISipDynamicIntercomSpeedDialModel intercomModel)
                        {
                            var deleteStatus = await _dynamicIntercomService.DeleteSpeedDial(intercomModel);
                            // A failed delete leaves the item in AllItems, and this continue moves
                            // on to the next item.
                            if (!deleteStatus)
                            {
                                continue;
                            }

                            _paginationService.AllItems.Remove(paginationItem);
                        }
                        else
                        {
                            await _buttonConnectionManager.Value.Unsubscribe(paginationItem.Id);
                        }

                        break;
                    case CallType.Pbx:
                        // Only speed dial models are removed, first from AllItems and then from
                        // the manager by C9RefNum. Other Pbx items are left alone.
                        if (!(paginationItem.Item is IPbxSpeedDialViewModel pbxModel))
                        {
                            continue;
                        }

                        _paginationService.AllItems.Remove(paginationItem);
                        _pbxManager.RemoveSpeedDial(pbxModel.C9RefNum);
                        break;
                    case CallType.CdtSpeedDial:
                        if (!(paginationItem.Item is ICdtSpeedDialViewModel cloudModel))
                        {
                            continue;
                        }

                        _paginationService.AllItems.Remove(paginationItem);
                        _cdtManager.RemoveSpeedDial(cloudModel.C9RefNum);
                        break;
                    case CallType.Group:
                        // Only TvAudio group items are unsubscribed. Other call types need no
                        // action here.
                        if (paginationItem.Item is ITvAudioViewModel)
                        {
                            await _buttonConnectionManager.Value.Unsubscribe(paginationItem.Id);
                        }
                        break;
                }
            }
        }

        public bool CheckFavoritePageForMinimumFloats(IPaginationItem currentItem)
        {
            // Blocks taking an item off the favorite page while it holds 2 or fewer float items.
            if (currentItem != null && _paginationService.FavoritePage.Items.Contains(currentItem)
                                    && !AddNewButtonEnabled)
            {
                _notificationService.Publish("Minimum 2 Float buttons are required", NotificationLevel.Warning);
                return false;
            }

            return true;
        }

        private void RemoveCdtLineAppearance(IPaginationItem selectedItem)
        {
            // Works only in edit mode, and ignores appearances of another extension while one is
            // being placed.
            if (!IsEditingMode)
            {
                return;
            }

            if (CurrentExtension != null && selectedItem.Item is ICdtExtensionAppearanceModel model && model.ExtensionViewModel != CurrentExtension)
            {
                return;
            }

            // Float items are never deleted this way. Other items go through
            // DeletedSelectedButtons, so the all-appearances rule and its dialog still apply.
            if (!selectedItem.IsFloat)
            {
                DeletedSelectedButtons(new List<IPaginationItem> { selectedItem });
            }
        }

        private void SetCdtAppearanceMenu(IPaginationItem paginationItem, bool showMenu = true)
        {
            // Only one item shows the appearance picker at a time, so the previous one is hidden
            // first.
            ClearCdtAppearanceMenu();

            _cdtAppearanceMenuItem = paginationItem;

            if (showMenu)
            {
                _cdtAppearanceMenuItem.ShowCdtAppearanceSelection = true;
            }
        }

        private void ClearCdtAppearanceMenu()
        {
            if (_cdtAppearanceMenuItem != null && _cdtAppearanceMenuItem.ShowCdtAppearanceSelection)
            {
                _cdtAppearanceMenuItem.ShowCdtAppearanceSelection = false;
            }
        }

        private IPage GetFavoritePage()
        {
            // Returns null when the snapshot has no favorite page.
            var originalFavoritePage = ToFavoritePage(_originalJson);

            if (originalFavoritePage == null)
            {
                return null;
            }
            
            // Starts from a new blank favorite page and copies only user buttons from the snapshot
            // into it, so float and blank slots come from the new page.
            var currentFavoritePageModel = FavoritePage.CreateBlankFavoritePage(PaginationService.FavoritePageSpaces, this);

            var userButtons = originalFavoritePage.Items.Where(p => !p.IsFloat && !p.IsBlank);

            foreach (var userButton in userButtons)
            {
                // Each user button goes back to its original index. RemoveAt followed by Insert
                // keeps the item count unchanged.
                var index = originalFavoritePage.Items.IndexOf(userButton);
                currentFavoritePageModel.Items.RemoveAt(index);
                currentFavoritePageModel.Items.Insert(index, userButton);
            }

            return currentFavoritePageModel;
        }
      }
}
