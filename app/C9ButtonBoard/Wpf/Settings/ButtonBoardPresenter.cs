/*
 * Builds and persists the layout of a programmable button board in a settings screen. Device
 * initialization sets the board's name and size. Refresh then assembles the palette of call
 * buttons that can be assigned, and InitializeViewModel lays the saved configuration onto numbered
 * BoardButtons split into pages. User edits such as selecting, pinning, clearing and paging change
 * the BoardButtons in memory and mark them dirty. OnSave validates the layout, writes it into the
 * cached ButtonBoard, and sends it to the server only when its serialized form has changed. Events
 * from the event aggregator and from the services are funnelled through a throttled subject, so a
 * burst of changes triggers a single Refresh.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Common;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9ButtonBoard.Services;
using C9ButtonBoard.Wpf.Settings.CallButtons;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Group.Utility;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.ProductType;
using DrameNix.Common.Wpf.Command;
using DrameNix.Contracts.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Events;
using C9Logging.Contracts;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using DrameNix.Common.Services;

namespace C9ButtonBoard.Wpf.Settings;

/// <summary>
/// Presenter that owns the view's DataContext; Initialize must run before any command, event or
/// Refresh, because it creates the collections and subjects those paths use.
/// </summary>
public class ButtonBoardPresenter : IButtonBoardPresenter
{
    private const int SingleButtonWidth = 65;

    private readonly ILogService _logService;
    private readonly IButtonBoardService _buttonBoardService;
    private readonly INotificationService _notificationService;
    private readonly IDialogService _dialogService;
    private readonly IButtonBoardManager _buttonBoardManager;
    private readonly IButtonBoardButtonStorage _buttonBoardButtonStorage;
    private readonly ISipConfigSettings _sipConfigSettings;
    private readonly IDispatcherProvider _dispatcherProvider;
    private readonly IEventAggregator _eventAggregator;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly ISoftLoginService _softLoginService;
    private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;
    private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
    private readonly ITraderProductTypeService _productTypeService;
    /// <summary>
    /// Set by the view's Loaded command and cleared by Unloaded; OnSave does nothing while this is
    /// false, so a flyout-close event has no effect when the board is not shown.
    /// </summary>
    private bool _isLoaded;
    /// <summary>
    /// Holds the page selected at the last save, so OnButtonBoardPreferenceSaved can reselect it by
    /// name after Refresh rebuilds the pages; when null, page "1" is used.
    /// </summary>
    private Page? _currentPage;

    /// <summary>
    /// One go-to-page button per page, numbered from 1 and rebuilt by AddGotoPageButtons on each
    /// Refresh. It is the source of page custom labels and is merged into the key map in
    /// InitializeViewModel.
    /// </summary>
    private IList<GoToPageCallButton> GoToPageButtons { get; set; }

    public ButtonBoardPresenter(ILogService logService, 
        IButtonBoardView view,
        IButtonBoardViewModel viewModel,
        IDispatcherProvider dispatcherProvider,
        IEventAggregator eventAggregator,
        IUserPreferenceCacheService userPreferenceCacheService,
        IUserInfoCacheService userInfoCacheService,
        INotificationService notificationService,
        IDialogService dialogService,
        IButtonBoardService buttonBoardService,
        IButtonBoardManager buttonBoardManager,
        IButtonBoardButtonStorage buttonBoardButtonStorage,
        ISipConfigSettings sipConfigSettings,
        ISoftLoginService softLoginService,
        IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
        ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
        ITraderProductTypeService productTypeService)
    {
        _logService = logService;
        _notificationService = notificationService;

        View = view;
        ViewModel = viewModel;
        _dispatcherProvider = dispatcherProvider;
        _eventAggregator = eventAggregator;
        _userPreferenceCacheService = userPreferenceCacheService;
        _buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
        _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
        _productTypeService = productTypeService;
        _userInfoCacheService = userInfoCacheService;
        _buttonBoardService = buttonBoardService;
        _buttonBoardManager = buttonBoardManager;
        _dialogService = dialogService;
        _buttonBoardButtonStorage = buttonBoardButtonStorage;
        _sipConfigSettings = sipConfigSettings;
        _softLoginService = softLoginService;
    }

    public IButtonBoardView View { get; }

    public IButtonBoardViewModel ViewModel { get;  }

    /// <summary>
    /// Palette used only for boards whose name is not "C9ButtonBoard"; Refresh takes this branch
    /// instead of the product-specific buttons.
    /// </summary>
    private void AddAuxiliaryButtons(List<ICallButton> callButtons)
    {
        callButtons.Add(new HandsetToggleCallButton(_logService));
        callButtons.Add(new ReleaseAllCallButton(_logService));
    }

    /// <summary>
    /// Splits the user's button array by VcType, with each group sorted by label. Shout-down
    /// ("sPK") buttons come first with no separator. Ring-down ("sVC", latching), intercom ("iCM")
    /// and hoot buttons whose Sfu is 1 each follow, and each of these groups is preceded by a
    /// separator only when it is non-empty. A hoot entry whose Sfu is not 1 is not added.
    /// </summary>
    private void AddConnectButtons(List<ICallButton> callButtons)
    {
        var buttons = GetButtonArray().ToList();

        List<ButtonArr> shoutDownButtons = buttons.Where(x => string.Equals(x.VcType, "sPK")).OrderBy(x => x.ButtonLabel)
            .ToList();
        List<ButtonArr> VCButtons = buttons.Where(x => string.Equals(x.VcType, "sVC")).OrderBy(x => x.ButtonLabel)
            .ToList();
        List<ButtonArr> McButtons = buttons.Where(x => string.Equals(x.VcType, "iCM")).OrderBy(x => x.ButtonLabel)
            .ToList();
        List<ButtonArr> iHootSfuButtons = buttons
            .Where(x => string.Equals(x.VcType, "hoot") && x.Sfu == 1).OrderBy(x => x.ButtonLabel).ToList();

        foreach (var button in shoutDownButtons)
        {
            ShoutRingDownGroupCallButton callButton = new ShoutRingDownGroupCallButton(_logService, button.C9RefNum,
                button.ButtonLabel,
                CallButtonType.ShoutDown, ButtonBoardButtonClickMode.Both);
            callButtons.Add(callButton);
        }

        if (VCButtons.Any())
        {
            callButtons.Add(new SeparatorCallButton(_logService, ButtonBoardButtonClickMode.Both));
            foreach (var button in VCButtons)
            {
                ShoutRingDownGroupCallButton callButton = new ShoutRingDownGroupCallButton(_logService, button.C9RefNum,
                    button.ButtonLabel,
                    CallButtonType.RingDown, ButtonBoardButtonClickMode.Latch);
                callButtons.Add(callButton);
            }
        }

        if (McButtons.Any())
        {
            callButtons.Add(new SeparatorCallButton(_logService, ButtonBoardButtonClickMode.Both));
            foreach (var button in McButtons)
            {
                ShoutRingDownGroupCallButton callButton = new ShoutRingDownGroupCallButton(_logService, button.C9RefNum,
                    button.ButtonLabel,
                    CallButtonType.Intercom, ButtonBoardButtonClickMode.Both);
                callButtons.Add(callButton);
            }
        }

        if (iHootSfuButtons.Any())
        {
            callButtons.Add(new SeparatorCallButton(_logService, ButtonBoardButtonClickMode.Both));
            foreach (var button in iHootSfuButtons)
            {
                var callButton = new NonMulticastHootButtonBoardButton(_logService, button.C9RefNum,
                    button.ButtonLabel, CallButtonType.Hoot, ButtonBoardButtonClickMode.Both);
                callButtons.Add(callButton);
            }
        }
    }

    private void AddFloatButton(List<ICallButton> callButtons)
    {
        FloatCallButton floatCallButton = new FloatCallButton(_logService);
        callButtons.Add(floatCallButton);
    }

    /// <summary>
    /// The dial pad is offered for cloud dial tone (caller passes true) or once the PBX is
    /// initialized; otherwise it is left out of the palette.
    /// </summary>
    private void AddLaunchDialPadButton(List<ICallButton> callButtons, bool usingCdt = false)
    {
        if (usingCdt || _buttonBoardManager.PbxInitialized)
        {
            LaunchDialPadCallButton button = new LaunchDialPadCallButton(_logService);
            callButtons.Add(button);
        }
    }

    /// <summary>
    /// With no cached user info the previous list is kept unchanged. Otherwise one button is
    /// created per page up to MaxButtonBoardPages, and any saved custom label stored under the
    /// button's Key is restored.
    /// </summary>
    private void AddGotoPageButtons()
    {
        if (_userInfoCacheService.Value == null)
            return;

        GoToPageButtons = new List<GoToPageCallButton>();

        for (var i = 0; i < _userInfoCacheService.Value.MaxButtonBoardPages(); i++)
        {
            GoToPageCallButton goToPageCallbutton = new GoToPageCallButton(_logService, i + 1, ButtonBoardButtonClickMode.Mometary);
            if(_buttonBoardPreferenceCacheService.ButtonBoard.ButtonCustomLabelGoto.TryGetValue(goToPageCallbutton.Key, out var customLabel))
            {
                goToPageCallbutton.CustomLabel = customLabel;
            }
            GoToPageButtons.Add(goToPageCallbutton);
        }

    }
    /// <summary>
    /// Both preference values must match exactly as strings (privacy flag "1" and a specific PBX
    /// provider name); any other combination leaves the button out.
    /// </summary>
    private void AddPrivacyButton(List<ICallButton> callButtons)
    {
        if (_userPreferenceCacheService.Pbx.IsPrivacyOn == "1" &&
            _userPreferenceCacheService.Pbx.Provider == "CiscoCallManager")
        {
            PrivacyC2CCallButton privacyButton = new PrivacyC2CCallButton(_logService);
            callButtons.Add(privacyButton);
        }
    }

    /// <summary>
    /// Added only when the default privacy setting is positive; zero or negative omits it.
    /// </summary>
    private void AddRdPrivacyButton(List<ICallButton> callButtons)
    {
        if (_userPreferenceCacheService.General.PrivacyDefault > 0)
        {
            PrivacyRdCallButton privacyButton = new PrivacyRdCallButton(_logService);
            callButtons.Add(privacyButton);
        }
    }

    private void AddIntercomDoNotDisturbButton(List<ICallButton> callButtons)
    {
        callButtons.Add(new IntercomDoNotDisturbButton(_logService));
    }

    private void AddFocusModeButton(List<ICallButton> callButtons)
    {
        callButtons.Add(new FocusModeButton(_logService));
    }

    private void AddIntercomDirectoryButton(List<ICallButton> callButtons)
    {
        callButtons.Add(new IntercomDirectoryButton(_logService));
    }

    private void AddAdjustVolumeButton(List<ICallButton> callButtons)
    {
        AdjustVolumeButton button = new AdjustVolumeButton(_logService);
        callButtons.Add(button);
    }

    private void AddSilenceShoutDownButton(List<ICallButton> callButtons)
    {
        callButtons.Add(new SilenceShoutDownButton(_logService));
    }

    private void AddSilenceAllButton(List<ICallButton> callButtons)
    {
        callButtons.Add(new SilenceAllButton(_logService));
    }

    private void AddToggleSilenceAdjustButton(List<ICallButton> callButtons)
    {
        callButtons.Add(new ToggleSilenceAdjustButton(_logService));
    }

    private void AddMuteC2CButton(List<ICallButton> callButtons)
    {
        callButtons.Add(new MuteC2CButton(_logService));
    }

    /// <summary>
    /// Always adds a separator and exactly eight group buttons with the fixed keys G1 to G8, whose
    /// display labels come from the Gbtn preferences.
    /// </summary>
    private void AddGroupButtons(List<ICallButton> callButtons)
    {
        callButtons.Add(new SeparatorCallButton(_logService, ButtonBoardButtonClickMode.Both));
        callButtons.Add(new ShoutRingDownGroupCallButton(_logService, $"G1",
            _userPreferenceCacheService.Gbtn.ToGroupLabel("G1"), CallButtonType.Group, ButtonBoardButtonClickMode.Both));
        callButtons.Add(new ShoutRingDownGroupCallButton(_logService, $"G2",
            _userPreferenceCacheService.Gbtn.ToGroupLabel("G2"), CallButtonType.Group, ButtonBoardButtonClickMode.Both));
        callButtons.Add(new ShoutRingDownGroupCallButton(_logService, $"G3",
            _userPreferenceCacheService.Gbtn.ToGroupLabel("G3"), CallButtonType.Group, ButtonBoardButtonClickMode.Both));
        callButtons.Add(new ShoutRingDownGroupCallButton(_logService, $"G4",
            _userPreferenceCacheService.Gbtn.ToGroupLabel("G4"), CallButtonType.Group, ButtonBoardButtonClickMode.Both));
        callButtons.Add(new ShoutRingDownGroupCallButton(_logService, $"G5",
            _userPreferenceCacheService.Gbtn.ToGroupLabel("G5"), CallButtonType.Group, ButtonBoardButtonClickMode.Both));
        callButtons.Add(new ShoutRingDownGroupCallButton(_logService, $"G6",
            _userPreferenceCacheService.Gbtn.ToGroupLabel("G6"), CallButtonType.Group, ButtonBoardButtonClickMode.Both));
        callButtons.Add(new ShoutRingDownGroupCallButton(_logService, $"G7",
            _userPreferenceCacheService.Gbtn.ToGroupLabel("G7"), CallButtonType.Group, ButtonBoardButtonClickMode.Both));
        callButtons.Add(new ShoutRingDownGroupCallButton(_logService, $"G8",
            _userPreferenceCacheService.Gbtn.ToGroupLabel("G8"), CallButtonType.Group, ButtonBoardButtonClickMode.Both));
    }

    private void AddPlaybackButton(List<ICallButton> callButtons)
    {
        callButtons.Add(new PlaybackCallButton(_logService));
    }

    /// <summary>
    /// Returns an empty sequence when the cache service reference is null. A board not named
    /// "C9ButtonBoard" receives only the shout-down ("sPK") entries, and for either kind of board
    /// null entries are filtered out.
    /// </summary>
    private IEnumerable<ButtonArr> GetButtonArray()
    {
        var userInfo = _userInfoCacheService;

        // Safety check for null reference
        if (userInfo == null)
        {
            return Enumerable.Empty<ButtonArr>();
        }

        var buttons = userInfo.Value.ButtonArr;

        if (!string.Equals(ViewModel.BoardName, "C9ButtonBoard"))
        {
            return buttons.Where(x => x is { VcType: "sPK" });
        }
        
        return buttons.Where(x => x is not null);
    }

    /// <summary>
    /// Moves forward one page and stops at the last page, so the command does nothing when already
    /// on MaxButtonBoardPages.
    /// </summary>
    private RelayCommand GetPageDownCommand()
    {
        return new RelayCommand(() =>
        {
            if (ViewModel.CurrentPage != _userInfoCacheService.Value.MaxButtonBoardPages())
            {
                var pageNumber = ViewModel.CurrentPage + 1;
                SetPageButtons(pageNumber);
            }
        });
    }

    /// <summary>
    /// Re-applies whatever CurrentPage the view has just bound; SetPageButtons wraps any
    /// out-of-range value.
    /// </summary>
    private RelayCommand GetGoToPageCommand()
    {
        return new RelayCommand(() =>
        {
            SetPageButtons(ViewModel.CurrentPage);
        });
    }

    /// <summary>
    /// Moves back one page and does nothing on page 1.
    /// </summary>
    private RelayCommand GetPageUpCommand()
    {
        return new RelayCommand(() =>
        {
            if (ViewModel.CurrentPage != 1)
            {
                var pageNumber = ViewModel.CurrentPage - 1;
                SetPageButtons(pageNumber);
            }
        });
    }

    /// <summary>
    /// Returns the start index and exclusive end index of a 1-based page. Page 1 gives (0,
    /// ButtonCount) and page 3 gives (2×ButtonCount, 3×ButtonCount). SetPageButtons uses only the
    /// start index and relies on Take for the length.
    /// </summary>
    private Tuple<int, int> GetRange(int pageNumber)
    {
        var startAfterIndex = pageNumber * C9ButtonBoardConstants.ButtonCount;

        return new Tuple<int, int>(startAfterIndex - C9ButtonBoardConstants.ButtonCount, startAfterIndex);
    }

    /// <summary>
    /// Order matters here. The collections and commands are created before anything subscribes, so
    /// events that arrive early find them. The final OnDeviceInitialized call builds the board
    /// straight away if a device was already initialized before this presenter existed.
    /// </summary>
    public void Initialize()
    {
        View.DataContext = ViewModel;
        ViewModel.Enabled = false;
        ViewModel.Buttons = new ObservableCollection<BoardButton>();
        ViewModel!.CurrentPageButtons = new ObservableCollection<BoardButton>();
        ViewModel.CallButtons = new ObservableCollection<ICallButton>();
        GoToPageButtons = new ObservableCollection<GoToPageCallButton>();
        ViewModel.PageUpCommand = GetPageUpCommand();
        ViewModel.PageDownCommand = GetPageDownCommand();
        ViewModel.GoToPageCommand = GetGoToPageCommand();
        ViewModel.CancelCommand = OnCancelCommand();
        // Save is allowed only while the auth token is valid and at least one page or board button
        // is dirty. NotifyIsDirty and OnButtonBoardPreferenceSaved re-evaluate this condition.
        ViewModel.SaveLayoutCommand = new DelegateCommand(OnSave, () =>
        {
            return !_softLoginService.IsAuthTokenInvalid && 
                   (ViewModel.Pages != null &&ViewModel.Pages.Any(p => p.IsDirty)
                   || ViewModel.Buttons.Any(b => b.IsDirty));
        });
        // Clearing a pinned button goes through the three-option pinned-clear dialog instead,
        // because the same slot may be populated on other pages.
        ViewModel.ClearOutSelectionCommand = new DelegateCommand<BoardButton>((boardButton) =>
        {
            if (boardButton.Pinned)
            {
                OnPinButtonExecuted(boardButton, true);
                return;
            }
            boardButton.SelectedCallButton = null;
            ViewModel.SelectedCallButton = null;
        });
        // An unpinned button that still has a selection is handled as clearing a pin. Every other
        // case goes to the overload that branches on Pinned. Both handlers undo a cancelled dialog
        // by changing Pinned back.
        ViewModel.PinButtonCommand = new DelegateCommand<BoardButton>(boardButton =>
        {
            if (boardButton.Pinned is false && boardButton.SelectedCallButton is not null)
            {
                OnPinButtonExecuted(boardButton, true);
                return;
            }
            
            OnPinButtonExecuted(boardButton);
        });
        ViewModel.ClearPageCommand =
            new DelegateCommand(
                ClearPage);
        ViewModel.ClearAllCommand =
            new DelegateCommand(
                ClearAll);
        ViewModel.SelectButton = new DelegateCommand<BoardButton>(BoardButtonSelected);
        // Each load resets the board to page 1. It recomputes the intercom directory button before
        // SetPageButtons queues its own refreshes on the dispatcher.
        ViewModel.LoadedCommand = new DelegateCommand(() =>
        {
            _isLoaded = true;
            ViewModel.CurrentPage = 1;
            RefreshIntercomDirectoryButton(ViewModel.CurrentPage);
            SetPageButtons(ViewModel.CurrentPage);
        });
        ViewModel.UnloadedCommand = new DelegateCommand(() =>
        {
            _isLoaded = false;
        });
        // Every refresh request from events and services is pushed into this subject.
        ViewModel.RefreshSubject = new Subject<object>();

        // Throttle delivers only the last request after 1000 ms with no new ones, so a burst of
        // create, delete or label events causes a single Refresh. It emits on a background
        // scheduler, which is why Refresh is posted to the UI dispatcher.
        ViewModel.RefreshSubject.Throttle(TimeSpan.FromMilliseconds(1000))
            .Subscribe(e =>
            {
                _dispatcherProvider.Dispatcher.BeginInvoke(() =>
                {
                    Refresh();
                });
            });
        // Prism runs this handler on the UI thread, so Refresh runs right away without the
        // throttle.
        _eventAggregator.GetEvent<LoginCompleted>()
            .Subscribe((userInfo) =>
            {
                OnLoginCompleted(userInfo);
            }, ThreadOption.UIThread);
        // Button create, delete and label-change events carry payloads that are ignored here; each
        // one only requests a throttled refresh.
        _eventAggregator.GetEvent<ButtonCreated>().Subscribe(OnButtonCreated);
        _eventAggregator.GetEvent<ButtonDeleted>().Subscribe(OnButtonDeleted);
        _eventAggregator.GetEvent<ButtonLabelChanged>().Subscribe(OnButtonLabelChanged);
        // Closing the flyout saves the layout, subject to OnSave's loaded and validation checks.
        _eventAggregator.GetEvent<CloseButtonBoardFlyout>().Subscribe(OnCloseFlyout, ThreadOption.UIThread);
        _buttonBoardPreferenceCacheService.ButtonBoardPreferenceSaved += OnButtonBoardPreferenceSaved;
        _buttonBoardService.DeviceInitialized += OnDeviceInitialized;
        _buttonBoardService.RefreshButtonBoardSetting += ButtonBoardManagerOnRefreshButtonBoardSetting;
        // The async lambda awaits the version check, so any server newer than the local copy
        // triggers the refresh prompt.
        ViewModel.CheckVersionEvent += async (sender, e) => await OnSyncButtonBoardVersion(sender, e);

        // An empty or null device name leaves Content null and builds nothing.
        OnDeviceInitialized(_buttonBoardService.InitializedDeviceName);
    }

    private ICommand OnCancelCommand()
    {
        return new RelayCommand(OnCancel);
    }

    private void BoardButtonSelected(BoardButton boardButton)
    {
        ViewModel.SelectedButton = boardButton;
        ViewModel.SelectedCallButton = boardButton.SelectedCallButton;
    }

    /// <summary>
    /// Service-driven setting refreshes share the same throttle as button events.
    /// </summary>
    private void ButtonBoardManagerOnRefreshButtonBoardSetting(object? sender, EventArgs eventArgs)
    {
        ViewModel.RefreshSubject.OnNext(null);     
    }

    public void RefreshButtonBoardSetting()
    {
        ViewModel.RefreshSubject.OnNext(null);
    }

    /// <summary>
    /// Runs when a pinned slot is being cleared. buttonsOnOtherPages holds the buttons on pages 2
    /// and later that occupy the same slot. For a first-page button numbered 3, searchButtonNumber
    /// is 2 and the matches are ButtonCount+3, 2×ButtonCount+3 and so on. When buttonIsPinned is
    /// false, nothing happens.
    /// </summary>
    private void OnPinButtonExecuted(BoardButton boardButton, bool buttonIsPinned)
    {
        var searchButtonNumber = boardButton.Number - 1;
        var searchButtonKey = boardButton.SelectedCallButton?.Key;
        var callButton = boardButton.SelectedCallButton;
        
        var buttonsOnOtherPages = ViewModel.Buttons
            .Where(b => b.Number > C9ButtonBoardConstants.ButtonCount && (b.Number - 1) % C9ButtonBoardConstants.ButtonCount == searchButtonNumber)
            .ToList();
        if (buttonIsPinned)
        {
            // There are three outcomes. Cancel keeps the pin. ClearOnThisPage clears only this button. The
            // remaining option also clears the same slot on every other page.
            var result = _dialogService.ShowDialogTripleOption("Clear Pinned Button",
                $"Are you sure you want to clear this pinned button? You can clear the pinned button on every page by selecting Clear on All Pages.",
                DialogType.CancelClearOnThisPageClearOnAllPages);
            if (result == TripleOptionPromptResponse.Cancel)
            {
                boardButton.Pinned = true;
                return;
            }

            if (result == TripleOptionPromptResponse.ClearOnThisPage)
            {
                boardButton.Pinned = !boardButton.Pinned;
                boardButton.SelectedCallButton = null;
                ViewModel.SelectedCallButton = null;
                return;
            }
            
            // Nulling callButton before the loop makes the copy clear every other page's slot
            // while keeping their latch state in line with this button. The go-to-page and
            // intercom directory buttons are recomputed because page contents changed.
            callButton = null;
            boardButton.SelectedCallButton = null;
            ViewModel.SelectedCallButton = null;
            foreach (var button in buttonsOnOtherPages)
            {
                button.SelectedCallButton = callButton;
                button.LatchOn = boardButton.LatchOn;
            }
            RefreshGoToPagebuttons(ViewModel.CurrentPage);
            RefreshIntercomDirectoryButton(ViewModel.CurrentPage);
        }
    }

    /// <summary>
    /// Pinned true means the user is pinning. With no selection, the prompt asks to clear the slot
    /// everywhere. If another page already uses the slot, it warns about the override. Otherwise it
    /// asks for confirmation. Confirming copies this button's selection and latch to the same slot
    /// on later pages. Pinned false with a selection clears only the other pages, so this button
    /// keeps its own selection.
    /// </summary>
    private void OnPinButtonExecuted(BoardButton boardButton)
    {
        var searchButtonNumber = boardButton.Number - 1;
        var searchButtonKey = boardButton.SelectedCallButton?.Key;
        var callButton = boardButton.SelectedCallButton;
        
        var buttonsOnOtherPages = ViewModel.Buttons
            .Where(b => b.Number > C9ButtonBoardConstants.ButtonCount && (b.Number - 1) % C9ButtonBoardConstants.ButtonCount == searchButtonNumber)
            .ToList();
        if (boardButton.Pinned)
        {
            bool? result;
            // When the selection is empty, confirming falls through to the copy loop below with a
            // null or keyless callButton, which clears the slot on the other pages.
            if (string.IsNullOrEmpty(searchButtonKey) || callButton is null)
            {
                result = _dialogService.ShowDialog("Clear selection",
                    $"Would you like to clear the button selection on every page?", DialogType.YesNo);
                
                if (result != true)
                {
                    boardButton.Pinned = !boardButton.Pinned;
                    return;
                }
            }
            else if (buttonsOnOtherPages.Any(t => t.SelectedCallButton != null))
            {
                result = _dialogService.ShowDialog("Existing Mapping Detected",
                    $"There are existing buttons mapped at the same button position on other pages.By proceeding, this will override previously provisioned buttons.",
                    DialogType.OkCancel);
                if (result != true)
                {
                    boardButton.Pinned = !boardButton.Pinned;
                    return;
                }
            }
            else
            {
                result = _dialogService.ShowDialog($"Pin item \"{callButton.Name}\"",
                    $"Would you like to pin the item to same location of every page?", DialogType.OkCancel);
                if (result != true)
                {
                    boardButton.Pinned = !boardButton.Pinned;
                    return;
                }
            }
            
            // The copy is made in memory only; the BoardButtons become dirty and are stored on the
            // next save.
            foreach (var button in buttonsOnOtherPages)
            {
                button.SelectedCallButton = callButton;
                button.LatchOn = boardButton.LatchOn;
            }
            RefreshGoToPagebuttons(ViewModel.CurrentPage);
            RefreshIntercomDirectoryButton(ViewModel.CurrentPage);
        }
        else
        {
            // Unpinning with nothing selected shows no dialog and changes no other page.
            if (!string.IsNullOrEmpty(searchButtonKey) || callButton is not null)
            {
                var result = _dialogService.ShowDialog("Clear selection",
                    $"Would you like to clear the button selection on every page?", DialogType.OkCancel);
                if (result != true)
                {
                    boardButton.Pinned = !boardButton.Pinned;
                    return;
                }

                callButton = null;
                ViewModel.SelectedCallButton = null;
                foreach (var button in buttonsOnOtherPages)
                {
                    button.SelectedCallButton = callButton;
                    button.LatchOn = boardButton.LatchOn;
                }
                RefreshGoToPagebuttons(ViewModel.CurrentPage);
                RefreshIntercomDirectoryButton(ViewModel.CurrentPage);
            }
        }
    }

    /// <summary>
    /// Clears only the current page's slice of ButtonCount buttons. Pinned copies of these buttons
    /// on other pages stay, and nothing is saved until OnSave runs.
    /// </summary>
    private void ClearPage()
    {
        var result = _dialogService.ShowDialog("Clear Current Page",
            $"Are you sure you want to clear ALL buttons on this page?\nClearing a pinned button on this page will not clear it on any other pages.",
            DialogType.OkCancel);
        if (result is true)
        {
            foreach (var button in ViewModel.Buttons.Skip((ViewModel.CurrentPage - 1) * C9ButtonBoardConstants.ButtonCount)
                         .Take(C9ButtonBoardConstants.ButtonCount)
                         .Where(btn => btn.SelectedCallButton != null).ToList())
            {
                button.SelectedCallButton = null;
            }
        }
    }

    /// <summary>
    /// Clears every board button on every page in memory; the change is persisted only by a later
    /// save.
    /// </summary>
    private void ClearAll()
    {
        var result = _dialogService.ShowDialog("Clear All Pages",
            $"Are you sure you want to clear ALL buttons on ALL pages? Please note that this will reset your button board configuration for pages 1-25.",
            DialogType.OkCancel);
        if (result is true)
        {
            foreach (var button in ViewModel.Buttons.Where(btn => btn.SelectedCallButton != null).ToList())
            {
                button.SelectedCallButton = null;
            }
        }
    }

    /// <summary>
    /// The board width and button count come from the caller; TotalButtonCount decides how many
    /// BoardButtons InitializeViewModel creates and how many slots OnSave writes.
    /// </summary>
    private void InitializeCount(string boardName, int boardWidth, int numberOfButtons)
    {
        ViewModel.BoardName = boardName;
        ViewModel.BoardWidth = boardWidth;
        ViewModel.TotalButtonCount = numberOfButtons;
        _logService.Info($"{boardName} detected with {ViewModel.TotalButtonCount} buttons");
    }

    /// <summary>
    /// Builds a key-to-button map in which later entries overwrite earlier ones, so a go-to-page
    /// button wins any key clash. For each 1-based slot up to TotalButtonCount, it looks up the
    /// saved configuration. A stored latch or pin is kept only when the stored label still matches
    /// a call button in the map. Unsaved in-memory edits are discarded because the buttons are
    /// rebuilt from the cache.
    /// </summary>
    private void InitializeViewModel(IList<ICallButton> callButtons)
    {
        var map = new Dictionary<string, ICallButton>();

        foreach (var callButton in callButtons)
        {
            map[callButton.Key] = callButton;
        }

        foreach (var callButton in GoToPageButtons)
        {
            map[callButton.Key] = callButton;
        }

        var buttons = new List<BoardButton>();

        var buttonBoard = _buttonBoardPreferenceCacheService.ButtonBoard;
        var properties = buttonBoard.GetType().GetProperties();
        if (buttonBoard.IsC9ButtonBoardMigrated ||
            string.Equals(ViewModel.BoardName, "C9ButtonBoard"))
        {
            var dictionary = new Dictionary<int, BoardButton>();

            for (var i = 1; i <= ViewModel.TotalButtonCount; i++)
            {
                var pageNumber = CalculatePageNumber(i - 1);
                BoardButton? button = null;

                // A slot with no entry, or a null entry, becomes an empty BoardButton.
                if(buttonBoard.Configuration.TryGetValue((uint)i, out var config) && config != null)
                {
                    var callButton = MatchButton(map, config.ToButtonLabel());
                    bool latchOn = callButton is not null && config.Latched;
                    bool pinned = callButton is not null && config.Pinned;
                    button = new BoardButton(
                        this,
                        ViewModel,
                        _dispatcherProvider,
                        i,
                        pageNumber,
                        latchOn,
                        pinned,
                        callButton);
                }
                else
                {
                    button = new BoardButton(this, ViewModel, _dispatcherProvider, i, pageNumber);
                }

                buttons.Add(button);

                // Page-1 buttons are recorded by zero-based index. Slots are created in ascending
                // order, so every later page finds its first-page counterpart already stored.
                if (pageNumber == 1)
                {
                    dictionary[i - 1] = button;
                    continue;
                }

                // For slot ButtonCount+3, (i-1) % ButtonCount is 2, which links it to first-page
                // button 3.
                button.FirstPageSameLocationBoardButton = dictionary[(i - 1) % C9ButtonBoardConstants.ButtonCount];
            }

            // Unhooking the replaced buttons stops their dirty events from reaching this
            // presenter. Hooking the new ones lets an edit re-enable Save.
            UpdateButtonRegistry(ViewModel.Buttons, false);
            UpdateButtonRegistry(buttons, true);
            ViewModel.Buttons = new ObservableCollection<BoardButton>(buttons);
            // The board is disabled and hidden while the cloud hub connection is reported.
            ViewModel.Enabled = !_buttonBoardButtonStorage.IsCloudHubConnected;
            ViewModel.Visible = !_buttonBoardButtonStorage.IsCloudHubConnected;
            SetPageButtons(1);

            return;
        }

        if (string.Equals(ViewModel.BoardName, "C9ButtonBoard"))
        {
            UpdateButtonRegistry(ViewModel.Buttons, false);
            UpdateButtonRegistry(buttons, true);
            ViewModel.Buttons = new ObservableCollection<BoardButton>(buttons);
            ViewModel.Enabled = !_buttonBoardButtonStorage.IsCloudHubConnected;
            ViewModel.Visible = !_buttonBoardButtonStorage.IsCloudHubConnected;
        }
    }

    /// <summary>
    /// Takes a zero-based index: 0 to ButtonCount-1 map to page 1, and index ButtonCount maps to
    /// page 2.
    /// </summary>
    private int CalculatePageNumber(int buttonNumber)
    {
        return buttonNumber / C9ButtonBoardConstants.ButtonCount + 1;
    }

    /// <summary>
    /// Returns null when the saved label no longer matches any call button, which drops that slot's
    /// selection.
    /// </summary>
    private ICallButton? MatchButton(IDictionary<string, ICallButton> map, string key)
    {
        map.TryGetValue(key, out var value);

        return value;
    }

    private void OnButtonCreated(CreatedButton obj)
    {
        ViewModel.RefreshSubject.OnNext(null);
    }

    private void OnButtonDeleted(string obj)
    {
        ViewModel.RefreshSubject.OnNext(null);
    }

    private void OnButtonLabelChanged(ButtonLabelChangeInfo buttonLabelChangeInfo)
    {
        ViewModel.RefreshSubject.OnNext(null);
    }

    void OnCloseFlyout(string value)
    {
        OnSave();
    }

    /// <summary>
    /// Clearing and then re-setting the same Content value makes the ContentControl apply it again;
    /// Refresh posts this to the dispatcher.
    /// </summary>
    private void OnDeviceInitialized()
    {
        ContentControl presenter = View.ContentControl;
        var content = View.ContentControl.Content;
        presenter.ClearValue(ContentPresenter.ContentProperty);
        presenter.SetValue(ContentPresenter.ContentProperty, content);
    }

    /// <summary>
    /// Content is nulled first and is set back to the view model only when a device name exists.
    /// The button count is MaxButtonBoardPages×ButtonCount, so three pages give 3×ButtonCount
    /// slots. A name other than "C9ButtonBoard" leaves the board size unchanged and skips Refresh.
    /// </summary>
    private void OnDeviceInitialized(string? deviceName)
    {
        ViewModel.Content = null;
        
        if (string.IsNullOrEmpty(deviceName))
        {
            return;
        }

        var initDevice = false;

        if (deviceName.Equals("C9ButtonBoard") && _userInfoCacheService.Value != null)
        {
            InitializeCount("C9ButtonBoard", 858, _userInfoCacheService.Value.MaxButtonBoardPages() * C9ButtonBoardConstants.ButtonCount);
            initDevice = true;
        }

        if (_userInfoCacheService.Value != null && initDevice)
        {
            Refresh();
        }

        ViewModel.Content = ViewModel;
    }

    private void OnLoginCompleted(UserInfo userInfo)
    {
        Refresh();
    }

    /// <summary>
    /// Empties the palette and board and zeroes TotalButtonCount; the event subscriptions made in
    /// Initialize stay attached.
    /// </summary>
    public void OnLogOff()
    {
        ViewModel.CallButtons.Clear();
        Uninitialize();
    }

    /// <summary>
    /// Every contact button's non-empty default extension must match the Key of an extension button
    /// somewhere on the board. For example, a contact defaulting to 2001 on a board whose only
    /// extension is 2002 produces a warning naming 2001, and false stops the save. When contacts
    /// exist but there are no defaults and no extensions, a separate warning is shown. With no
    /// contact buttons the check passes.
    /// </summary>
    private bool VerifyContactCallButtons()
    {
        var contactCallButtons = ViewModel.Buttons
            .Where(x => x.SelectedCallButton is ContactCallButton)
            .Select((x => x.SelectedCallButton))
            .Distinct()
            .ToList();
        var provisionedContacts = contactCallButtons.OfType<ContactCallButton>()
            .Select(x => x.DefaultExtension)
            .Where(x => !string.IsNullOrEmpty(x)).ToList();

        if (contactCallButtons.Any())
        {
            var provisionedExtensions = new HashSet<string>();

            foreach (var boardButton in ViewModel.Buttons)
            {
                if (boardButton.SelectedCallButton is ExtensionCallButton { } extensionButton)
                {
                    provisionedExtensions.Add(extensionButton.Key);
                }
            }

            if (!provisionedContacts.Any() && !provisionedExtensions.Any())
            {
                _notificationService.Publish(
                    "You have provisioned a speed dial, but no line extension, at least 1 line extension needs to be mapped on the button board",
                    NotificationLevel.Warning);
                return false;
            }

            if (provisionedContacts.Any())
            {
                var missingMappedContactList = new List<string>();
                foreach (var s in provisionedContacts)
                {
                    if (!provisionedExtensions.Contains(s))
                        missingMappedContactList.Add(s);
                }
                if (missingMappedContactList.Any())
                {
                    _notificationService.Publish(
                        $"You have provisioned a speed dial, but no line extension mappings for {string.Join(",",missingMappedContactList)}.{Environment.NewLine}Button Board will not display calls made on these extensions",
                        NotificationLevel.Warning);
                    return false;
                }
            }
        }
        return true;
    }
    
    /// <summary>
    /// Each CDT speed dial's PreferredLine must equal the ExtensionName of a CDT extension button
    /// placed on the board. The message lists the distinct speed-dial names and uses "lines" when
    /// more than one fails.
    /// </summary>
    private bool VerifyCdtSpeedDialButtons()
    {
        var extensionLookUp = ViewModel.Buttons
            .Select(x => x.SelectedCallButton)
            .OfType<CdtExtensionCallButton>()
            .Select(x => x.ExtensionName).ToHashSet();

        var invalidSpeedDials = ViewModel.Buttons
            .Select(x => x.SelectedCallButton)
            .OfType<CdtSpeedDialCallButton>()
            .Where(x => !extensionLookUp.Contains(x.PreferredLine))
            .Select(x => x.Name)
            .Distinct()
            .ToList();

        if (invalidSpeedDials.Any())
        {
            _notificationService.Publish($"Unable to save layout: {string.Join(", ", invalidSpeedDials)}'s preferred line{(invalidSpeedDials.Count != 1 ? "s" : "")} must be provisioned", NotificationLevel.Warning);
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Runs in this order: guards, JSON snapshot, validation, writing each slot into the cached
    /// ButtonBoard, then comparing with the snapshot. If nothing changed, post-save handling runs
    /// locally without a server call. Otherwise the outcome depends on the server status. As an
    /// async void method, its callers cannot await it.
    /// </summary>
    private async void OnSave()
    {
        if (_isLoaded is false)
            return;
        var buttonBoard = _buttonBoardPreferenceCacheService.ButtonBoard;
        // The snapshot serves two purposes: detecting a save that changes nothing, and restoring
        // the cache when the server rejects the save.
        var currentSettings = JsonConvert.SerializeObject(buttonBoard);
        
        if (buttonBoard == null)
            return;

        var properties = buttonBoard.GetType().GetProperties();

        if(_userInfoCacheService?.Value is null)
            return;
        
        if (string.Equals(ViewModel.BoardName, "C9ButtonBoard")
            && buttonBoard.IsC9ButtonBoardMigrated is false)
        {
            // From the first save of this board on, the flag is set, and SaveButton writes the
            // Configuration dictionary instead of the per-slot properties.
            buttonBoard.IsC9ButtonBoardMigrated = true;
        }
        
        if (!VerifyContactCallButtons())
            return;

        if (!VerifyCdtSpeedDialButtons())
            return;
        
        // Slots run 1 to TotalButtonCount, which matches the numbers InitializeViewModel assigned.
        foreach (var i in Enumerable.Range(1, ViewModel.TotalButtonCount))
        {
            SaveButton(buttonBoard.IsC9ButtonBoardMigrated ? null : properties, i, buttonBoard);
        }

        // Custom labels edited on the palette's go-to-page buttons are copied by page Number into
        // GoToPageButtons, and each non-null label is stored under its Key.
        if (string.Equals("C9ButtonBoard", ViewModel.BoardName))
        {
            foreach (var gotoPageButton in ViewModel.CallButtons.OfType<GoToPageCallButton>())
            {
                if (!string.IsNullOrEmpty(gotoPageButton.CustomLabel))
                {
                    GoToPageButtons.First(x => x.Number == gotoPageButton.Number).CustomLabel = gotoPageButton.CustomLabel;
                }
            }

            foreach (var callButton in GoToPageButtons)
            {
                if (callButton.CustomLabel is not null)
                    buttonBoard.ButtonCustomLabelGoto[callButton.Key] = callButton.CustomLabel;
            }
        }

        ViewModel.SelectedButton = null;
        ViewModel.SelectedCallButton = null;
        // The target page is remembered before the refresh that follows the save rebuilds the
        // pages.
        _currentPage = ViewModel.TargetPage;
        ViewModel.Saved = SaveStatus.None;
        var buttonBoardSerializedAfterSave = JsonConvert.SerializeObject(_buttonBoardPreferenceCacheService.ButtonBoard);
        // Identical serializations mean the save changed nothing, so the post-save handling runs
        // directly and no request is sent.
        if (string.CompareOrdinal(currentSettings, buttonBoardSerializedAfterSave) == 0)

        {
            ViewModel.Saved = SaveStatus.Saved;
            OnButtonBoardPreferenceSaved();
            return;
        }
        
        // A 200 status marks the layout saved.
        var response = await _buttonBoardPreferenceCacheService.SaveAsync();
        if (response is { Status: 200 })
        {
            ViewModel.Saved = SaveStatus.Saved;
        }
        else if (response is { Status: 409 })
        {
            // On 409 (conflict), the local edits are discarded by restoring the snapshot. The
            // server copy is then fetched, and the user is offered a refresh to it.
            _buttonBoardPreferenceCacheService.RevertButtonBoard(
                JsonConvert.DeserializeObject<ButtonBoard>(currentSettings));
            ViewModel.Saved = SaveStatus.Failed;

            var holdResponse = await _buttonBoardPreferenceCacheService.GetAsync(_userInfoCacheService.Value.UserName, new CancellationTokenSource());
            if(holdResponse.IsSuccessStatusCode)
                PromptUserForButtonBoardRefresh(holdResponse.Data.First());
        }
        else
        {
            // Any other status or a null response also restores the snapshot and marks the save as
            // failed.
            _buttonBoardPreferenceCacheService.RevertButtonBoard(
                JsonConvert.DeserializeObject<ButtonBoard>(currentSettings));
            ViewModel.Saved = SaveStatus.Failed;
        }
    }
    /// <summary>
    /// A missing local version counts as -1, so any server version of 0 or more prompts a refresh.
    /// A failed request is ignored.
    /// </summary>
    private async Task OnSyncButtonBoardVersion(object? sender, EventArgs args)
    {
        var response =
            await _buttonBoardPreferenceCacheService.GetAsync(_userInfoCacheService.Value.UserName, new CancellationTokenSource());

        var localVersion = _buttonBoardPreferenceCacheService.ButtonBoard.Version ?? -1;
        if (response.IsSuccessStatusCode)
        {
            if (localVersion < response.Data.First().Version)
            {
                PromptUserForButtonBoardRefresh(response.Data.First());
            }
        }
    }

    /// <summary>
    /// The cache changes only when the user confirms. InitData loads the server copy first, then
    /// Saved is reset, then the saved notification is invoked, so any handler sees the new data.
    /// </summary>
    private void PromptUserForButtonBoardRefresh(DrariRia.Dto.ButtonBoard data)
    {
        var result = _dialogService.ShowDialogCustomSingleButton(
            "Button Board Updated by Admin",
            "Your button board has been updated by your Admin via the DORBEDEX Portal. These updates might affect your current setup. Please take a moment to check your layout after clicking refresh and adjust if needed.",
            "Refresh", DialogType.CustomTextSingle);
        if (result==true)
        {
            _buttonBoardPreferenceCacheService.InitData(data);
            ViewModel.Saved = SaveStatus.None;
            _buttonBoardPreferenceCacheService.InvokeButtonBoardPreferenceSavedEvent();
        }
    }

    /// <summary>
    /// Refresh rebuilds the board from the cache, and the remembered page is reselected by name.
    /// Pages and buttons are re-marked dirty only when the last save failed, which keeps Save
    /// enabled so the user can retry. Saved is then reset to None.
    /// </summary>
    private void OnButtonBoardPreferenceSaved()
    {
        Refresh();
        ViewModel.TargetPage = ViewModel.Pages.FirstOrDefault(p => p.Name == (_currentPage?.Name ?? "1"));
        foreach (var page in ViewModel.Pages)
        {
            page.IsDirty = ViewModel.Saved == SaveStatus.Failed;
        }
        foreach (var button in ViewModel.Buttons)
        {
            button.IsDirty = ViewModel.Saved == SaveStatus.Failed;
        }
        ViewModel.SaveLayoutCommand.RaiseCanExecuteChanged();
        ViewModel.Saved = SaveStatus.None;
        
    }

    /// <summary>
    /// Cancel works by rebuilding from the cached configuration, which drops unsaved edits and,
    /// when pages were dirty, returns to the first page.
    /// </summary>
    private void OnCancel()
    {
        Refresh(isCancel: true);
    }

    /// <summary>
    /// Posts the content re-apply to the dispatcher and rebuilds the go-to-page buttons. It
    /// recreates the pages if any are dirty, assembles the palette, and lays the saved
    /// configuration onto the board. Every step after the user-info check is skipped while no user
    /// is cached.
    /// </summary>
    public void Refresh(bool isCancel = false)
    {
        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(OnDeviceInitialized));

        var callButtons = new List<ICallButton>();

        AddGotoPageButtons();

        if (ViewModel.Pages is not null)
        {
            // Dirty pages are replaced by fresh ones whose labels come from the go-to-page
            // buttons; the target page resets on cancel or when none is set.
            if (ViewModel.Pages.Any(p => p.IsDirty))
            {
                ViewModel.Pages = new ObservableCollection<Page>(
                  Enumerable.Range(1, _userInfoCacheService.Value.MaxButtonBoardPages())
                       .Select(p => new Page
                       {
                           Name = $"{p}",
                           CustomLabel = GoToPageButtons.FirstOrDefault(g => g.Number == p)?.CustomLabel
                       })
                       .ToList());
                   if (ViewModel.TargetPage == null || isCancel)
                        ViewModel.TargetPage = ViewModel.Pages.First();
            }    
        }
        
        if (_userInfoCacheService?.Value is null)
        {
            return;
        }

        // The palette is ordered as connect buttons, group buttons, a separator, and then the
        // board-specific buttons; palette order is the order the view receives.
        AddConnectButtons(callButtons);
        AddGroupButtons(callButtons);
        callButtons.Add(new SeparatorCallButton(_logService, ButtonBoardButtonClickMode.Both));

        if (string.Equals("C9ButtonBoard", ViewModel.BoardName))
        {

            // Click-to-call and cloud dial tone add different line and dial-pad buttons; a board
            // with neither product gets only the common buttons below.
            if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall)
            {
                AddPbxButtons(callButtons);
                AddConferenceButton(callButtons);
                AddMuteC2CButton(callButtons);
                AddLaunchDialPadButton(callButtons);
            }

            if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudDialTone)
            {
                AddCdtButtons(callButtons);
                AddLaunchDialPadButton(callButtons, true);
            }

            AddFloatButton(callButtons);
            AddPrivacyButton(callButtons);
            AddRdPrivacyButton(callButtons);
            AddAdjustVolumeButton(callButtons);
            AddSilenceShoutDownButton(callButtons);
            AddSilenceAllButton(callButtons);
            AddToggleSilenceAdjustButton(callButtons);
            AddIntercomDoNotDisturbButton(callButtons);
            AddFocusModeButton(callButtons);

            // The intercom directory is offered only when the product allows intercom and the
            // read-only setting enables it; missing settings count as disabled.
            if (_productTypeService.CurrentProductType.AllowIntercom)
            {
                if (_userInfoCacheService.Value.ReadOnlySettings?.DynamicIntercomEnabled ?? false)
                {
                    AddIntercomDirectoryButton(callButtons);
                }
            }

            if (_userPreferenceCacheService.General.AudioHistoryEnable)
                AddPlaybackButton(callButtons);
            callButtons.Add(new SeparatorCallButton(_logService, ButtonBoardButtonClickMode.Both));
        }
        else
        {
            AddAuxiliaryButtons(callButtons);
        }

        ViewModel.CallButtons = new ObservableCollection<ICallButton>(callButtons);

        // An empty board name means no device has been initialized, so only the palette is
        // updated.
        if (!string.IsNullOrEmpty(ViewModel.BoardName))
        {
            InitializeViewModel(ViewModel.CallButtons);
        }

        // Pages are created once. Later refreshes only update their labels and clear the dirty
        // flag of the target page.
        if (ViewModel.Pages is null)
        {
            ViewModel.Pages = new ObservableCollection<Page>(
                Enumerable.Range(1, _userInfoCacheService.Value.MaxButtonBoardPages())
                .Select(p => new Page
                {
                    Name = $"{p}",
                    CustomLabel = GoToPageButtons.FirstOrDefault(g => g.Number == p)?.CustomLabel
                })
                .ToList());
            if (ViewModel.TargetPage is null)
                ViewModel.TargetPage = ViewModel.Pages.First();
        }
        else
        {
            foreach (var page in ViewModel.Pages)
            {
                var label = GoToPageButtons.FirstOrDefault(g => $"{g.Number}" == page.Name)?.CustomLabel;
                page.CustomLabel = label;
                if (ViewModel.TargetPage == page)
                {
                    ViewModel.CurrentCustomPageLabel = page.CustomLabel;
                    page.IsDirty = false;
                }
            }
        }
    }

    /// <summary>
    /// Requires both a specific PBX provider and a conference type of 1.
    /// </summary>
    private void AddConferenceButton(List<ICallButton> callButtons)
    {
        if (_sipConfigSettings.PbxProvider == PbxProviders.Pexip && _userPreferenceCacheService.Pbx.ConferenceType == 1)
        {
            ConferenceCallButton button = new ConferenceCallButton(_logService);
            callButtons.Add(button);
        }
    }

    /// <summary>
    /// Nothing is added until the PBX is initialized. Extensions are added first, then contacts,
    /// each group followed by a separator when non-empty. Contacts carry the default outbound
    /// extension that VerifyContactCallButtons checks.
    /// </summary>
    private void AddPbxButtons(List<ICallButton> callButtons)
    {
        if (_buttonBoardManager.PbxInitialized)
        {
            if (_buttonBoardButtonStorage.Extensions.Any())
            {
                foreach (IExtension extension in _buttonBoardButtonStorage.Extensions)
                {
                    callButtons.Add(new ExtensionCallButton(_logService, extension.Key, extension.Name,
                        ButtonBoardButtonClickMode.Latch));
                }

                callButtons.Add(new SeparatorCallButton(_logService, ButtonBoardButtonClickMode.Both));
            }

            if (_buttonBoardButtonStorage.Contacts.Any())
            {
                foreach (IContactInfo contact in _buttonBoardButtonStorage.Contacts)
                {
                    callButtons.Add(new ContactCallButton(_logService, contact.Key, contact.Name,
                        contact.DefaultOutboundExtension,
                        ButtonBoardButtonClickMode.Latch));
                }

                callButtons.Add(new SeparatorCallButton(_logService, ButtonBoardButtonClickMode.Both));
            }
        }
    }

    /// <summary>
    /// Speed dials are kept only when they have a selected extension, and they are grouped by that
    /// extension's number. Each provisioned extension becomes a latching button with a callback.
    /// When any extension button is attached to a board slot, all speed dials have
    /// AnyLineProvisioned set. Speed dials preferring that extension get PreferredLineProvisioned.
    /// </summary>
    private void AddCdtButtons(List<ICallButton> callButtons)
    {
        var speedDialButtons = new List<CdtSpeedDialCallButton>();
        var speedDialsPerExtension = new Dictionary<string, List<CdtSpeedDialCallButton>>();
        foreach (var speedDial in _speedDialExtensionManagerFactory.SpeedDials.OfType<ICdtSpeedDialViewModel>())
        {
            // Preferred line found
            if (speedDial.SelectedExtension is not null)
            {
                var button = new CdtSpeedDialCallButton(_logService, 
                    speedDial.C9RefNum, 
                    speedDial.ButtonLabel,
                    speedDial.SelectedExtension.DisplayName,
                    ButtonBoardButtonClickMode.Latch);
                
                speedDialButtons.Add(button);
                
                if (!speedDialsPerExtension.ContainsKey(speedDial.SelectedExtension?.ExtensionNumber))
                {
                    speedDialsPerExtension[speedDial.SelectedExtension.ExtensionNumber] = new List<CdtSpeedDialCallButton>();
                }
                speedDialsPerExtension[speedDial.SelectedExtension.ExtensionNumber].Add(button);
            }
        }

        if (speedDialButtons.Any())
        {
            callButtons.AddRange(speedDialButtons);
            callButtons.Add(new SeparatorCallButton(_logService, ButtonBoardButtonClickMode.Both));
        }

        List<CdtExtensionCallButton> extensionButtons = new List<CdtExtensionCallButton>();
        var callbacks = new List<Action>();
        
        foreach (var extension in _speedDialExtensionManagerFactory.Extensions.OfType<ICdtExtensionViewModel>().Where(e => e.IsProvisioned))
        {
            var button = new CdtExtensionCallButton(_logService, extension.ExtensionNumber, extension.DisplayName, extension.Appearances.Count(), ButtonBoardButtonClickMode.Latch);
            extensionButtons.Add(button);
            
            // The closure reads the extensionButtons list when it runs, so each callback sees
            // every extension button and not only those created before it.
            var updateCallback = new Action(() =>
            {
                var anyProvisioned = extensionButtons.Any(x => x.AttachedToButtons.Any());
                speedDialButtons.ForEach(s => s.AnyLineProvisioned = anyProvisioned);

                if (speedDialsPerExtension.TryGetValue(extension.ExtensionNumber,
                        out List<CdtSpeedDialCallButton> preferredForSpeedDialButtons))
                {
                    var provisioned = button.AttachedToButtons.Any();
                    preferredForSpeedDialButtons.ForEach(c => c.PreferredLineProvisioned = provisioned);
                }
            });
            callbacks.Add(updateCallback);

            // Any property change on the extension button reruns the callback, so provisioning
            // flags follow placement on the board.
            button.PropertyChanged += (a, b) =>
            {
                updateCallback();
            };
        }

        if (extensionButtons.Any())
        {
            callButtons.AddRange(extensionButtons);
            callButtons.Add(new SeparatorCallButton(_logService, ButtonBoardButtonClickMode.Both));
            // Each callback runs once after all buttons exist, which sets the initial flags before
            // any property changes.
            callbacks.ForEach(x => x());
        }
    }

    /// <summary>
    /// A null properties array selects the migrated path. An empty slot removes its Configuration
    /// entry, and a filled slot stores button.ToConfig() under the slot number. Otherwise
    /// reflection writes the selected Key to a property named Ptt{number} and the latch to
    /// Ptt{number}Ltch; slot 7 uses Ptt7 and Ptt7Ltch. A slot whose property does not exist is
    /// skipped.
    /// </summary>
    private void SaveButton(PropertyInfo[]? properties, int number, DrariRia.Dto.ButtonBoard data)
    {
        if (properties is null) //migrated
        {
            var button = ViewModel.Buttons.FirstOrDefault(x => x.Number == number);
            if (button?.SelectedCallButton is null)
            {
                if (data.Configuration.TryGetValue((uint)number, out var config))
                    data.Configuration.Remove((uint)number);
            }
            else
            {
                data.Configuration[(uint)number] = button.ToConfig();
            }
            return;
        }

        var property = properties.FirstOrDefault(x =>
            x.Name.Equals($"Ptt{number}"));
        var latchProperty = properties.FirstOrDefault(x =>
            x.Name.Equals($"Ptt{number}Ltch"));
        var button2 = ViewModel.Buttons.FirstOrDefault(x => x.Number == number);
        if (button2 == null)
            return;
        if (property != null)
        {
            property.SetValue(data, button2.SelectedCallButton?.Key);
        }
        if (latchProperty != null)
        {
            latchProperty.SetValue(data, button2.LatchOn);
        }
    }

    /// <summary>
    /// Wraps out-of-range pages: 0 becomes the last page and MaxButtonBoardPages+1 becomes page 1.
    /// The selection is cleared, and the current page's ButtonCount buttons are copied into a new
    /// collection.
    /// </summary>
    private void SetPageButtons(int pageNumber)
    {
        var maxButtonBoardPages = _userInfoCacheService.Value.MaxButtonBoardPages();

        if (pageNumber < 1)
        {
            pageNumber = maxButtonBoardPages;
        }

        if (pageNumber > maxButtonBoardPages)
        {
            pageNumber = 1;
        }

        ViewModel.SelectedButton = null;
        ViewModel.SelectedCallButton = null;
        var range = GetRange(pageNumber);
        ViewModel.CurrentPage = pageNumber;
        ViewModel.CurrentPageButtons = new ObservableCollection<BoardButton>(ViewModel.Buttons
            .Skip(range.Item1)
            .Take(C9ButtonBoardConstants.ButtonCount));

        // Refresh the go to page buttons to disable invalid page numbers and also This needs to be done on UI thread
        _dispatcherProvider.Dispatcher.BeginInvoke(() =>
        {
            RefreshGoToPagebuttons(pageNumber);
            RefreshIntercomDirectoryButton(pageNumber);
        });
    }

    /// <summary>
    /// register true attaches NotifyIsDirty and false detaches it; InitializeViewModel detaches the
    /// old set before attaching the new one, so each button is subscribed once.
    /// </summary>
    private void UpdateButtonRegistry(IEnumerable<BoardButton> buttons, bool register)
    {
        foreach (var button in buttons)
        {
            if (register)
            {
                button.IsDirtyChanged += NotifyIsDirty;
            }
            else
            {
                button.IsDirtyChanged -= NotifyIsDirty;
            }
        }
    }

    /// <summary>
    /// Reacts only when a button becomes dirty; clearing dirty flags re-evaluates Save through
    /// OnButtonBoardPreferenceSaved instead.
    /// </summary>
    private void NotifyIsDirty(object? sender, EventArgs e)
    {
        if(sender is BoardButton button && button.IsDirty)
        {
            ViewModel.SaveLayoutCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Removes every go-to-page button from the palette and adds back the ones that apply. The page
    /// 1 button shows on every page except page 1. Another page's button shows only when that page
    /// has an assigned button and is not the current page. A button is not selectable when the
    /// current page already holds it. For example, on page 2 with page 3 empty, the palette gets
    /// page 1 and page 2, and not page 3.
    /// </summary>
    private void RefreshGoToPagebuttons(int pageNumber)
    {
        foreach (var callButton in ViewModel.CallButtons.OfType<GoToPageCallButton>().ToList())
        {
            ViewModel.CallButtons.Remove(callButton);
        }

        if (GoToPageButtons.Any())
        {
            var buttonsPerPage = new Dictionary<int, IList<BoardButton>>();

            for (var i = 1; i <= _userInfoCacheService.Value.MaxButtonBoardPages(); i++)
            {
                buttonsPerPage[i] = ViewModel.Buttons.Skip((i - 1) * C9ButtonBoardConstants.ButtonCount).Take(C9ButtonBoardConstants.ButtonCount).ToList();
            }

            foreach (var gotoPageButton in GoToPageButtons)
            {
                var page = ViewModel.Pages.FirstOrDefault(p => p.Name == $"{gotoPageButton.Number}");
                if (page is not null)
                {
                    page.CustomLabel = gotoPageButton.CustomLabel;
                }
                if (gotoPageButton.Number == 1)
                {
                    gotoPageButton.IsVisible = !(pageNumber == 1);
                }
                else
                {
                    gotoPageButton.IsVisible =
                        buttonsPerPage[gotoPageButton.Number].Any(b => b.SelectedCallButton != null) && !(pageNumber == gotoPageButton.Number);
                }

                gotoPageButton.IsSelectable =
                    !buttonsPerPage[pageNumber].Any(b =>
                        b.SelectedCallButton != null && b.SelectedCallButton.Key == gotoPageButton.Key);

                // The current page's own button is added even while hidden, so it stays in the
                // palette.
                if(gotoPageButton.IsVisible || pageNumber == gotoPageButton.Number)
                    ViewModel.CallButtons.Add(gotoPageButton);
            }
        }
    }

    /// <summary>
    /// There is no directory button unless Refresh added one. It is selectable only while no button
    /// on the given page already holds its key, which limits it to one per page.
    /// </summary>
    private void RefreshIntercomDirectoryButton(int pageNumber)
    {
        var intercomDirectoryButton = ViewModel.CallButtons.OfType<IntercomDirectoryButton>().FirstOrDefault();
        if (intercomDirectoryButton == null)
            return;

        var buttonsOnCurrentPage = ViewModel.Buttons
            .Skip((pageNumber - 1) * C9ButtonBoardConstants.ButtonCount)
            .Take(C9ButtonBoardConstants.ButtonCount);
        intercomDirectoryButton.IsSelectable = buttonsOnCurrentPage.All(b => b.SelectedCallButton?.Key != intercomDirectoryButton.Key);
    }

    /// <summary>
    /// Leaves Pages and the event subscriptions in place; a later device initialization rebuilds
    /// the buttons.
    /// </summary>
    private void Uninitialize()
    {
        ViewModel.Buttons.Clear();
        ViewModel.TotalButtonCount = 0;
    }
}
