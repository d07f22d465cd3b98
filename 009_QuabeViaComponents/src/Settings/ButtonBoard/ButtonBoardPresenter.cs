/*
 * Builds and edits the layout of a paged hardware button board. There are 24 slots per page, and
 * each slot can hold one call button picked from a palette. The palette is built from the cached
 * user info, user preferences, PBX storage and the CDT speed-dial managers. Saved configuration is
 * mapped onto the numbered slots, and edits are written back into the button-board preference
 * cache with version-conflict handling. Initialize must run first, because it creates the
 * collections, commands and throttled refresh subject the other methods use. Login, button and
 * settings events all lead to Refresh, which rebuilds the palette and the slots and then returns
 * to page one.
 */
using C9ButtonBoard.Contracts;
using DalbeDex.Common;
using DalbeDex.Common.Components.Services.SipServices;
using DalbeDex.Common.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.ButtonBoardConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.AutoComplete;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Services;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.Settings.ButtonBoard.CallButtons;
using QuabeVia.Events;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GroupCallButton = QuabeVia.Components.Settings.ButtonBoard.CallButtons.ShoutRingDownGroupCallButton;

namespace QuabeVia.Components.Settings.ButtonBoard
{
  /// <summary>
  /// Owns the view and view model for its whole life. Slot numbers run from 1 to TotalButtonCount,
  /// and slot n sits on page (n - 1) / 24 + 1.
  /// </summary>
  public class ButtonBoardPresenter : IButtonBoardPresenter
  {
    private const int SingleButtonWidth = 65;

    private readonly C9Logging.Contracts.ILogService _logService;
    private readonly IButtonBoardService _buttonBoardService;
    private readonly INotificationService _notificationService;
    private readonly IDialogService _dialogService;
    private readonly IButtonBoardManager _buttonBoardManager;
    private readonly IButtonBoardButtonStorage _buttonBoardButtonStorage;
    private readonly DalbeDex.Common.Components.Services.SipServices.ISipConfigSettings _sipConfigSettings;
    private readonly IDispatcherProvider _dispatcherProvider;
    private readonly IEventAggregator _eventAggregator;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly ISoftLoginService _softLoginService;
    private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;
    private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
    /// <summary>
    /// Set by LoadedCommand and cleared by UnloadedCommand. OnSave returns at once while this is
    /// false, so closing the flyout while the view is not loaded writes nothing.
    /// </summary>
    private bool _isLoaded;
    /// <summary>
    /// Holds the TargetPage captured by OnSave. OnButtonBoardPreferenceSaved matches its Name to
    /// reselect that page after a reload, and falls back to page "1" when it is null.
    /// </summary>
    private Page _currentPage = null;

    /// <summary>
    /// Holds one go-to-page button per page and is rebuilt on every Refresh. These buttons are not
    /// added to CallButtons here; RefreshGoToPagebuttons inserts the ones the current page should
    /// show.
    /// </summary>
    private IList<GoToPageCallButton> GoToPageButtons { get; set; }

    /// <summary>
    /// Only stores its dependencies. No event subscription or view-model setup happens until
    /// Initialize is called.
    /// </summary>
    public ButtonBoardPresenter(
        C9Logging.Contracts.ILogService logService,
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
        DalbeDex.Common.Components.Services.SipServices.ISipConfigSettings sipConfigSettings,
        ISoftLoginService softLoginService,
        IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
        ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory)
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
      _userInfoCacheService = userInfoCacheService;
      _buttonBoardService = buttonBoardService;
      _buttonBoardManager = buttonBoardManager;
      _dialogService = dialogService;
      _buttonBoardButtonStorage = buttonBoardButtonStorage;
      _sipConfigSettings = sipConfigSettings;
      _softLoginService = softLoginService;
    }

    public IButtonBoardView View { get; }
    public IButtonBoardViewModel ViewModel { get; }

    /// <summary>
    /// Used instead of the full palette when the board is not the DORBEDEX board.
    /// </summary>
    private void AddAuxiliaryButtons(List<ICallButton> callButtons)
    {
      callButtons.Add(new HandsetToggleCallButton(_logService));
      callButtons.Add(new ReleaseAllCallButton(_logService));
    }

    /// <summary>
    /// Groups the cached button entries by VcType, sorts each group by label, and puts a separator
    /// before each non-empty group after the first. For example, entries sPK "B", sPK "A" and iCM
    /// "X" give A, B, separator, X. Entries with any other VcType, and "hoot" entries whose Sfu is
    /// not 1, are dropped. For boards other than the DORBEDEX board, GetButtonArray yields only sPK
    /// entries, so only the first group can appear.
    /// </summary>
    private void AddConnectButtons(List<ICallButton> callButtons)
    {
      var list = GetButtonArray().ToList();

      var privateList = list.Where(x => string.Equals(x.VcType, "sPK")).OrderBy(x => x.ButtonLabel).ToList();
      var panicList = list.Where(x => string.Equals(x.VcType, "sVC")).OrderBy(x => x.ButtonLabel).ToList();
      var ringDownList = list.Where(x => string.Equals(x.VcType, "iCM")).OrderBy(x => x.ButtonLabel).ToList();
      var groupedCalls = list.Where(x => string.Equals(x.VcType, "hoot") && x.Sfu == 1).OrderBy(x => x.ButtonLabel).ToList();

      foreach (var private1 in privateList)
      {
        // sPK entries become ShoutDown buttons with the default click mode. Unlike the later
        // groups, they get no leading separator.
        var callButton = new ShoutRingDownGroupCallButton(_logService, private1.C9RefNum, private1.ButtonLabel, CallButtonTypes.ShoutDown);
        callButtons.Add(callButton);
      }

      if (panicList.Any())
      {
        callButtons.Add(new SeparatorCallButton(_logService));
        foreach (var panic in panicList)
        {
          // sVC entries become RingDown buttons that latch when pressed.
          var callButton = new ShoutRingDownGroupCallButton(_logService, panic.C9RefNum, panic.ButtonLabel, CallButtonTypes.RingDown, ButtonBoardButtonClickMode.Latch);
          callButtons.Add(callButton);
        }
      }

      if (ringDownList.Any())
      {
        callButtons.Add(new SeparatorCallButton(_logService));
        foreach (var ringDown in ringDownList)
        {
          // iCM entries become Intercom buttons.
          var callButton = new ShoutRingDownGroupCallButton(_logService, ringDown.C9RefNum, ringDown.ButtonLabel, CallButtonTypes.Intercom);
          callButtons.Add(callButton);
        }
      }

      if (groupedCalls.Any())
      {
        callButtons.Add(new SeparatorCallButton(_logService));
        foreach (var groupedCall in groupedCalls)
        {
          // Qualifying "hoot" entries use a different button class from the other groups, with the
          // Hoot type.
          var callButton = new NonMulticastHootButtonBoardButton(_logService, groupedCall.C9RefNum, groupedCall.ButtonLabel, CallButtonTypes.Hoot);
          callButtons.Add(callButton);
        }
      }
    }

    private void AddFloatButton(List<ICallButton> callButtons)
    {
      var floatC2CCallButton = new FloatCallButton(_logService);
      callButtons.Add(floatC2CCallButton);
    }

    private void AddLaunchDialPadButton(List<ICallButton> callButtons, Boolean usingCdt = false)
    {
      // CDT callers pass true and skip the PBX check. PBX callers get the button only once the
      // manager reports the PBX is initialized.
      if (usingCdt || _buttonBoardManager.PbxInitialized)
      {
        var launchDialpadButton = new LaunchDialPadCallButton(_logService);
        callButtons.Add(launchDialpadButton);
      }
    }

    /// <summary>
    /// Numbers the buttons from 1, so a limit of 25 pages gives buttons 1 to 25. A saved custom
    /// label is applied when the preference map holds one under the button's Key. Replacing the
    /// list drops any label that was set on the previous button objects.
    /// </summary>
    private void AddGotoPageButtons()
    {
      GoToPageButtons = new List<GoToPageCallButton>();

      for (var num = 0; num < _userInfoCacheService.Value.MaxButtonBoardPages(); num++)
      {
        var goToPageButton = new GoToPageCallButton(_logService, num + 1, ButtonBoardButtonClickMode.Mometary);

        if (_buttonBoardPreferenceCacheService.ButtonBoard.ButtonCustomLabelGoto.TryGetValue(goToPageButton.Key, out var customLabel))
        {
          goToPageButton.CustomLabel = customLabel;
        }

        GoToPageButtons.Add(goToPageButton);
      }
    }

    private void AddPrivacyButton(List<ICallButton> callButtons)
    {
      // Both checks are exact, case-sensitive string comparisons: the privacy flag must be "1" and
      // the provider must be the one string tested here.
      if (_userPreferenceCacheService.Pbx.IsPrivacyOn == "1" && _userPreferenceCacheService.Pbx.Provider == "CiscoCallManager")
      {
        var privacyPresenter = new PrivacyC2CCallButton(_logService);
        callButtons.Add(privacyPresenter);
      }
    }

    private void AddRdPrivacyButton(List<ICallButton> callButtons)
    {
      var privacy = _userPreferenceCacheService.General.PrivacyDefault;

      // A PrivacyDefault of zero or less leaves the button out of the palette.
      if (privacy > 0)
      {
        var callButton = new PrivacyRdCallButton(_logService);
        callButtons.Add(callButton);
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
      callButtons.Add(new AdjustVolumeButton(_logService));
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
    /// Adds a separator, then always adds exactly eight group buttons keyed G1 to G8. Their labels
    /// come from the Gbtn preferences.
    /// </summary>
    private void AddGroupButtons(List<ICallButton> callButtons)
    {
      callButtons.Add(new SeparatorCallButton(_logService));
      callButtons.Add(new GroupCallButton(_logService, "G1", _userPreferenceCacheService.Gbtn.ToGroupLabel("G1"), CallButtonTypes.Group));
      callButtons.Add(new GroupCallButton(_logService, "G2", _userPreferenceCacheService.Gbtn.ToGroupLabel("G2"), CallButtonTypes.Group));
      callButtons.Add(new GroupCallButton(_logService, "G3", _userPreferenceCacheService.Gbtn.ToGroupLabel("G3"), CallButtonTypes.Group));
      callButtons.Add(new GroupCallButton(_logService, "G4", _userPreferenceCacheService.Gbtn.ToGroupLabel("G4"), CallButtonTypes.Group));
      callButtons.Add(new GroupCallButton(_logService, "G5", _userPreferenceCacheService.Gbtn.ToGroupLabel("G5"), CallButtonTypes.Group));
      callButtons.Add(new GroupCallButton(_logService, "G6", _userPreferenceCacheService.Gbtn.ToGroupLabel("G6"), CallButtonTypes.Group));
      callButtons.Add(new GroupCallButton(_logService, "G7", _userPreferenceCacheService.Gbtn.ToGroupLabel("G7"), CallButtonTypes.Group));
      callButtons.Add(new GroupCallButton(_logService, "G8", _userPreferenceCacheService.Gbtn.ToGroupLabel("G8"), CallButtonTypes.Group));
    }

    private void AddPlaybackButton(List<ICallButton> callButtons)
    {
      callButtons.Add(new PlaybackCallButton(_logService));
    }

    /// <summary>
    /// Only the service reference is checked for null. Value and its ButtonArr list are read
    /// directly after that, and null entries in the list are skipped.
    /// </summary>
    private IEnumerable<ButtonArr> GetButtonArray()
    {
      if (_userInfoCacheService == null)
      {
        return Enumerable.Empty<ButtonArr>();
      }

      List<ButtonArr> userCached = _userInfoCacheService.Value.ButtonArr;

      // This is an exact, case-sensitive match on the board name.
      if (string.Equals(ViewModel.BoardName, "C9ButtonBoard"))
      {
        return userCached.Where(x => x != null);
      }
      else
      {
        // Boards other than the DORBEDEX board get only the sPK entries.
        return userCached.Where(x => x != null && string.Equals(x.VcType, "sPK"));
      }
    }

    /// <summary>
    /// Stops at the last page instead of wrapping, even though SetPageButtons would wrap a number
    /// past the maximum back to 1.
    /// </summary>
    private RelayCommand GetPageDownCommand()
    {
      return new RelayCommand(() =>
      {
        if (ViewModel.CurrentPage != _userInfoCacheService.Value.MaxButtonBoardPages())
        {
          var nextPage = ViewModel.CurrentPage + 1;
          SetPageButtons(nextPage);
        }
      });
    }

    /// <summary>
    /// Re-renders whatever number ViewModel.CurrentPage already holds. SetPageButtons clamps that
    /// number into range.
    /// </summary>
    private RelayCommand GetGoToPageCommand()
    {
      return new RelayCommand(() =>
      {
        SetPageButtons(ViewModel.CurrentPage);
      });
    }

    /// <summary>
    /// Stops at page 1 instead of wrapping to the last page.
    /// </summary>
    private RelayCommand GetPageUpCommand()
    {
      return new RelayCommand(() =>
      {
        if (ViewModel.CurrentPage != 1)
        {
          var nextPage = ViewModel.CurrentPage - 1;
          SetPageButtons(nextPage);
        }
      });
    }

    /// <summary>
    /// Returns the zero-based start and the exclusive end of a page's slot indexes. For example,
    /// page 3 gives (48, 72), which covers slots 49 to 72. SetPageButtons uses only the start, and
    /// takes 24 items from it.
    /// </summary>
    private Tuple<int, int> GetRange(int pageNumber)
    {
      var more = pageNumber * 24;
      var less = more - 24;

      return new Tuple<int, int>(less, more);
    }

    /// <summary>
    /// Must run before any other member is used. It sets the data context, creates empty
    /// collections and commands, subscribes to events, and then processes the device that is
    /// already initialized. The board stays disabled until InitializeViewModel enables it.
    /// </summary>
    public void Initialize()
    {
      View.DataContext = ViewModel;
      ViewModel.Enabled = false;
      ViewModel.Buttons = new ObservableCollection<BoardButton>();
      ViewModel.CurrentPageButtons = new ObservableCollection<BoardButton>();
      ViewModel.CallButtons = new ObservableCollection<ICallButton>();
      GoToPageButtons = new ObservableCollection<GoToPageCallButton>();

      ViewModel.PageUpCommand = GetPageUpCommand();
      ViewModel.PageDownCommand = GetPageDownCommand();
      ViewModel.GoToPageCommand = GetGoToPageCommand();
      ViewModel.CloseViewCommand = OnCancelCommand();

      // Saving is allowed only while the auth token is valid and at least one page or slot is
      // dirty. NotifyIsDirty and OnButtonBoardPreferenceSaved call RaiseCanExecuteChanged so this
      // is evaluated again.
      ViewModel.SaveLayoutCommand = new DelegateCommand(OnSave, () =>
      {
        return !_softLoginService.IsAuthTokenInvalid
        && ((ViewModel.Pages != null && ViewModel.Pages.Any(p => p.IsDirty))
        || ViewModel.Buttons.Any(b => b.IsDirty));
      });

      // A pinned slot is sent through the three-choice clear prompt instead of being emptied
      // directly, so its copies on other pages can be handled too.
      ViewModel.ClearOutSelectionCommand = new DelegateCommand<BoardButton>(boardButton =>
      {
        if (boardButton.Pinned)
        {
          OnPinButtonExecuted(boardButton, buttonIsPinned: true);
        }
        else
        {
          boardButton.SelectedCallButton = null;
          ViewModel.SelectedCallButton = null;
        }
      });

      // An unpinned slot that holds a call button goes to the three-choice overload. Every other
      // case goes to the overload that acts on the button's current Pinned value.
      ViewModel.PinButtonCommand = new DelegateCommand<BoardButton>(boardButton =>
      {
        if (!boardButton.Pinned && boardButton.SelectedCallButton != null)
        {
          OnPinButtonExecuted(boardButton, buttonIsPinned: true);
        }
        else
        {
          OnPinButtonExecuted(boardButton);
        }
      });

      ViewModel.ClearPageCommand = new DelegateCommand(ClearPage);
      ViewModel.ClearAllCommand = new DelegateCommand(ClearAll);

      ViewModel.SelectButton = new DelegateCommand<BoardButton>(BoardButtonSelected);

      // Always starts on page 1 when the view loads. The intercom directory button's selectability
      // is updated before the page slots are rendered.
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
      // Bursts of refresh requests collapse into one Refresh(false), which runs after 1000 ms
      // without a new request. The throttle's timer does not run on the UI thread, so the refresh
      // is posted to the dispatcher.
      ViewModel.RefreshSubject = new Subject<object>();
      ViewModel.RefreshSubject.Throttle(TimeSpan.FromMilliseconds(1000))
          .Subscribe(e => _dispatcherProvider.Dispatcher.BeginInvoke((Action)(() => Refresh(false))));

      // Login is handled on the UI thread and refreshes directly. The button events below only
      // push onto the throttled subject, which then posts back to the dispatcher.
      _eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted, ThreadOption.UIThread);
      _eventAggregator.GetEvent<ButtonCreated>().Subscribe(OnButtonCreated);
      _eventAggregator.GetEvent<ButtonDeleted>().Subscribe(OnButtonDeleted);
      _eventAggregator.GetEvent<ButtonLabelChanged>().Subscribe(OnButtonLabelChanged);
      // The flyout-close event is delivered on the UI thread because OnSave touches the view
      // model and shows dialogs.
      _eventAggregator.GetEvent<CloseButtonBoardFlyout>().Subscribe(OnCloseFlyout, ThreadOption.UIThread);

      _buttonBoardPreferenceCacheService.ButtonBoardPreferenceSaved += OnButtonBoardPreferenceSaved;
      _buttonBoardService.DeviceInitialized += OnDeviceInitialized;
      _buttonBoardService.RefreshButtonBoardSetting += ButtonBoardManagerOnRefreshButtonBoardSetting;
      // The async handler is awaited inside the lambda, so the version check runs without blocking
      // the event source.
      ViewModel.CheckVersionEvent += async (sender, e) => await OnSyncButtonBoardVersion(sender, e);

      // Picks up a device that was initialized before Initialize subscribed to DeviceInitialized.
      OnDeviceInitialized(_buttonBoardService.InitializedDeviceName);
    }

    private ICommand OnCancelCommand()
    {
      return new RelayCommand(OnCancel);
    }

    /// <summary>
    /// Mirrors the slot and its assigned call button into the view model's selection.
    /// </summary>
    private void BoardButtonSelected(BoardButton boardButton)
    {
      ViewModel.SelectedButton = boardButton;
      ViewModel.SelectedCallButton = boardButton.SelectedCallButton;
    }

    /// <summary>
    /// Refresh requests from the service go through the throttled subject instead of calling
    /// Refresh directly.
    /// </summary>
    private void ButtonBoardManagerOnRefreshButtonBoardSetting(object sender, EventArgs eventArgs)
    {
      ViewModel.RefreshSubject.OnNext(null);
    }

    public void RefreshButtonBoardSetting()
    {
      ViewModel.RefreshSubject.OnNext(null);
    }

    /// <summary>
    /// The sibling slots are the buttons above 24 whose index (Number - 1) % 24 equals this
    /// button's Number - 1. For example, slot 5 gives 29, 53, 77 and so on. A slot from page 2 or
    /// later, such as 29, has index 28, and 28 never equals a remainder of 24, so its sibling list
    /// is empty.
    /// </summary>
    private void OnPinButtonExecuted(BoardButton boardButton, bool buttonIsPinned)
    {
      var buttonNumberOnEachPage = boardButton.Number - 1;

      var buttonsOnEachPage = ViewModel.Buttons.Where(b => b.Number > 24 && (b.Number - 1) % 24 == buttonNumberOnEachPage).ToList();
      // No keeps the pin. Yes unpins the slot and clears only this slot. The third answer clears
      // this slot and every sibling, copies this slot's LatchOn to the siblings, and then
      // refreshes the go-to-page and intercom directory buttons because page contents changed.
      if (buttonIsPinned)
      {
        var response = _dialogService.ShowDialogTripleOption("Clear Pinned Button",
            "Are you sure you want to clear this pinned button? You can clear the pinned button on every page by selecting Clear on All Pages.",
            DrameNix.Common.Events.DialogType.PromptTripleOption);

        if (response == TripleOptionPromptResponse.No)
        {
          boardButton.Pinned = true;
        }
        else if (response == TripleOptionPromptResponse.Yes)
        {
          boardButton.Pinned = !boardButton.Pinned;
          boardButton.SelectedCallButton = null;
          ViewModel.SelectedCallButton = null;
        }
        else
        {
          ICallButton callButton = null;
          boardButton.SelectedCallButton = null;
          ViewModel.SelectedCallButton = null;
          foreach (var button in buttonsOnEachPage)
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
    /// Acts on the Pinned value the button already holds. If the user declines a prompt, Pinned is
    /// toggled back and nothing else changes. Once confirmed, the pinned branch copies this slot's
    /// call button, or null, and its LatchOn to every sibling found with the same modulo rule. The
    /// unpinned branch clears only the siblings and leaves this slot's own assignment in place.
    /// </summary>
    private void OnPinButtonExecuted(BoardButton boardButton)
    {
      var buttonNumberOnEachPage = boardButton.Number - 1;
      var buttonKey = boardButton.SelectedCallButton?.Key;
      var callButtonOnButton = boardButton.SelectedCallButton;

      var buttonsOnEachPage = ViewModel.Buttons.Where(b => b.Number > 24 && (b.Number - 1) % 24 == buttonNumberOnEachPage).ToList();
      if (boardButton.Pinned == true)
      {
        // A pinned slot with no call button asks whether to clear every page. If the user
        // confirms, the copy loop below spreads null to the siblings.
        if (string.IsNullOrEmpty(buttonKey) || callButtonOnButton == null)
        {
          var result = _dialogService.ShowDialog("Clear selection",
              "Would you like to clear the button selection on every page?", DrameNix.Common.Events.DialogType.Alert);
          if (result != true)
          {
            boardButton.Pinned = !boardButton.Pinned;
            return;
          }
        }
        else if (buttonsOnEachPage.Any(t => t.SelectedCallButton != null))
        {
          var result = _dialogService.ShowDialog("Existing Mapping Detected",
              "There are existing buttons mapped at the same button position on other pages." +
              "By proceeding, this will override previously provisioned buttons."
              , DrameNix.Common.Events.DialogType.Question);
          if (result != true)
          {
            boardButton.Pinned = !boardButton.Pinned;
            return;
          }
        }
        else
        {
          var result = _dialogService.ShowDialog($"Pin item \"{callButtonOnButton.Name}\"",
              "Would you like to pin the item to same location of every page?", DrameNix.Common.Events.DialogType.Question);
          if (result != true)
          {
            boardButton.Pinned = !boardButton.Pinned;
            return;
          }
        }

        foreach (var button in buttonsOnEachPage)
        {
          button.SelectedCallButton = callButtonOnButton;
          button.LatchOn = boardButton.LatchOn;
        }
        RefreshGoToPagebuttons(ViewModel.CurrentPage);
        RefreshIntercomDirectoryButton(ViewModel.CurrentPage);
      }
      else
      {
        // When the button is unpinned and the slot has no call button, nothing happens.
        if (!string.IsNullOrEmpty(buttonKey) || callButtonOnButton != null)
        {
          var result = _dialogService.ShowDialog("Clear selection",
              "Would you like to clear the button selection on every page?", DrameNix.Common.Events.DialogType.Question);
          if (result != true)
          {
            boardButton.Pinned = !boardButton.Pinned;
            return;
          }

          ICallButton callButton = null;
          ViewModel.SelectedCallButton = null;
          foreach (var button in buttonsOnEachPage)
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
    /// Runs only when the dialog returns an explicit true. Only the 24 slots of the current page
    /// are emptied; for example, page 2 covers slots 25 to 48. Pinned flags and sibling slots on
    /// other pages are not touched.
    /// </summary>
    private void ClearPage()
    {
      var result = _dialogService.ShowDialog("Clear Current Page",
          "Are you sure you want to clear ALL buttons on this page?"
          + "\n" +
          "Clearing a pinned button on this page will not clear it on any other pages.", DrameNix.Common.Events.DialogType.PromptWarning);
      if (result.HasValue && result.Value)
      {
        var currentPageButtons = ViewModel.Buttons.Skip((ViewModel.CurrentPage - 1) * 24).Take(24).Where(btn => btn.SelectedCallButton != null).ToList();
        foreach (var button in currentPageButtons)
        {
          button.SelectedCallButton = null;
        }
      }
    }

    /// <summary>
    /// Empties every slot on every page in memory but leaves Pinned flags alone. Nothing is
    /// persisted until OnSave runs.
    /// </summary>
    private void ClearAll()
    {
      var result = _dialogService.ShowDialog("Clear All Pages", "Are you sure you want to clear ALL buttons on ALL pages? Please note that this will reset your button board configuration for pages 1-25.",
          DrameNix.Common.Events.DialogType.PromptWarning);

      if (result.HasValue && result.Value)
      {
        var buttons = ViewModel.Buttons.Where(btn => btn.SelectedCallButton != null).ToList();
        foreach (var button in buttons)
        {
          button.SelectedCallButton = null;
        }
      }
    }

    /// <summary>
    /// Sets the board name, width and slot count that Refresh, InitializeViewModel and OnSave read
    /// later.
    /// </summary>
    private void InitializeCount(string boardName, int boardWidth, int numberOfButtons)
    {
      ViewModel.BoardName = boardName;
      ViewModel.BoardWidth = boardWidth;
      ViewModel.TotalButtonCount = numberOfButtons;

      _logService.Info($@"{boardName} detected with {ViewModel.TotalButtonCount} buttons");
    }

    /// <summary>
    /// Builds a lookup from key to palette button; when keys repeat, the last one wins. Go-to-page
    /// buttons are added after the palette, so they override a palette button with the same key.
    /// Each slot's saved label is matched against this lookup.
    /// </summary>
    private void InitializeViewModel(IList<ICallButton> callButtons)
    {
      var buttonsLookup = new Dictionary<string, ICallButton>();
      foreach (var callButton in callButtons)
      {
        buttonsLookup[callButton.Key] = callButton;
      }

      foreach (var callButton in GoToPageButtons)
      {
        buttonsLookup[callButton.Key] = callButton;
      }

      var buttonBoardButtons = new List<BoardButton>();
      var contact = _buttonBoardPreferenceCacheService.ButtonBoard;

      // The keyed Configuration map is used once migrated or whenever the board is the DORBEDEX
      // board. The else-if branch below can only run when the name is the DORBEDEX board, which
      // this condition already covers.
      if (contact.IsC9ButtonBoardMigrated || ViewModel.BoardName == "C9ButtonBoard")
      {
        var copyBoardButtons = new Dictionary<int, BoardButton>();
        for (var i = 1; i <= ViewModel.TotalButtonCount; i++)
        {
          var pageNumber = CalculatePageNumber(i - 1);
          BoardButton boardButton = null;
          // A missing or null configuration entry gives an empty slot. A saved label that matches
          // no palette key gives a null key, and then latched and pinned are forced to false.
          if (contact.Configuration.TryGetValue((uint)i, out var config) && config != null)
          {
            var key = MatchButton(buttonsLookup, config.ToButtonLabel());
            var latched = key != null && config.Latched;
            var pinned = key != null && config.Pinned;
            boardButton = new BoardButton(this, _dispatcherProvider, i, pageNumber, latched, pinned, key);
          }
          else
          {
            boardButton = new BoardButton(this, _dispatcherProvider, i, pageNumber, null);
          }

          buttonBoardButtons.Add(boardButton);

          if (pageNumber == 1)
          {
            copyBoardButtons[i - 1] = boardButton;
          }
          else
          {
            // Links each later slot to the page-1 slot at the same position. For example, slot 30
            // has index 29, and 29 % 24 = 5, which is slot 6.
            boardButton.FirstPageSameLocationBoardButton = copyBoardButtons[(i - 1) % 24];
          }
        }

        // Moves the dirty handler from the old slot objects to the new ones, so the discarded
        // slots no longer affect the save command.
        UpdateButtonRegistry(ViewModel.Buttons, register: false);
        UpdateButtonRegistry(buttonBoardButtons, register: true);

        ViewModel.Buttons = new ObservableCollection<BoardButton>(buttonBoardButtons);
        // The board is both disabled and hidden while the storage reports a cloud hub connection.
        ViewModel.Enabled = !_buttonBoardButtonStorage.IsCloudHubConnected;
        ViewModel.Visible = !_buttonBoardButtonStorage.IsCloudHubConnected;
        // Every rebuild returns the view to page 1.
        SetPageButtons(1);
      }
      else if (ViewModel.BoardName == "C9ButtonBoard")
      {
        UpdateButtonRegistry(ViewModel.Buttons, register: false);
        UpdateButtonRegistry(buttonBoardButtons, register: true);

        ViewModel.Buttons = new ObservableCollection<BoardButton>(buttonBoardButtons);
        ViewModel.Enabled = !_buttonBoardButtonStorage.IsCloudHubConnected;
        ViewModel.Visible = !_buttonBoardButtonStorage.IsCloudHubConnected;
      }
    }

    /// <summary>
    /// Takes a zero-based slot index. For example, indexes 0 to 23 give page 1, index 24 gives page
    /// 2, and index 47 gives page 2.
    /// </summary>
    private int CalculatePageNumber(int buttonNumber)
    {
      return (buttonNumber / 24) + 1;
    }

    /// <summary>
    /// Returns null when the key is not in the map.
    /// </summary>
    private ICallButton MatchButton(IDictionary<string, ICallButton> map, string key)
    {
      map.TryGetValue(key, out var contact);

      return contact;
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

    /// <summary>
    /// Closing the flyout always attempts a save. OnSave does nothing if the view is not loaded.
    /// </summary>
    private void OnCloseFlyout(string value)
    {
      OnSave();
    }

    /// <summary>
    /// Clears the presenter's Content property and sets it back to the same object, so WPF
    /// re-applies the board content. Refresh posts this method to the dispatcher.
    /// </summary>
    private void OnDeviceInitialized()
    {
      var presenter = View.ContentControl;
      var boardContent = View.ContentControl.Content;

      presenter.ClearValue(System.Windows.Controls.ContentPresenter.ContentProperty);
      presenter.SetValue(System.Windows.Controls.ContentPresenter.ContentProperty, boardContent);
    }

    /// <summary>
    /// Content is set to null first and is restored at the end for every non-empty device name. An
    /// empty name returns early and leaves Content null. Only the exact DORBEDEX board name, with
    /// user info present, sets the slot count and triggers a Refresh.
    /// </summary>
    private void OnDeviceInitialized(string deviceName)
    {
      ViewModel.Content = null;

      if (string.IsNullOrEmpty(deviceName))
      {
        return;
      }

      var refreshDevice = false;

      if (deviceName.Equals("C9ButtonBoard") && _userInfoCacheService.Value != null)
      {
        // The DORBEDEX board has 24 keys per page. For example, 25 pages give 600 keys. The 858 is
        // the board width passed to the view.
        InitializeCount("C9ButtonBoard", 858, _userInfoCacheService.Value.MaxButtonBoardPages() * 24);
        refreshDevice = true;
      }

      // Value is checked before MaxButtonBoardPages is read from it.
      if (_userInfoCacheService.Value != null && refreshDevice)
      {
        Refresh();
      }

      ViewModel.Content = ViewModel;
    }

    /// <summary>
    /// Already delivered on the UI thread by its subscription, so it refreshes synchronously.
    /// </summary>
    private void OnLoginCompleted(UserInfo userInfo)
    {
      Refresh();
    }

    /// <summary>
    /// Clears the palette and all slots and resets the count to zero. The event subscriptions made
    /// in Initialize stay in place.
    /// </summary>
    public void OnLogOff()
    {
      ViewModel.CallButtons.Clear();
      Uninitialize();
    }

    /// <summary>
    /// Passes at once when no contact button is placed. Otherwise, some line extension must be
    /// known, either as a contact's default or as an extension button on the board, and every
    /// non-empty contact default must match the key of an extension button on the board. For
    /// example, a contact with default "201" on a board whose only extension key is "200" publishes
    /// an alert naming 201 and fails.
    /// </summary>
    private bool VerifyContactCallButtons()
    {
      // Distinct collapses one contact button that is placed on several slots into a single entry.
      var provisionedSpeedDials = ViewModel.Buttons
          .Where(x => x.SelectedCallButton is ContactCallButton)
          .Select(x => x.SelectedCallButton)
          .Distinct()
          .ToList();

      var associatedExtensions = provisionedSpeedDials
          .OfType<ContactCallButton>()
          .Select(x => x.DefaultExtension)
          .Where(x => !string.IsNullOrEmpty(x))
          .ToList();

      if (provisionedSpeedDials.Any())
      {
        var configuredExtensions = new HashSet<string>();
        foreach (var buton in ViewModel.Buttons)
        {
          if (buton.SelectedCallButton is ExtensionCallButton @ext)
            configuredExtensions.Add(@ext.Key);
        }

        if (!associatedExtensions.Any() && !configuredExtensions.Any())
        {
          _notificationService.Publish($"You have provisioned a speed dial, but no line extension, at least 1 line extension needs to be mapped on the button board", NotificationLevel.Alert);
          return false;
        }

        if (associatedExtensions.Any())
        {
          var notConfiguredAssociation = new List<string>();
          foreach (var association in associatedExtensions)
          {
            if (!configuredExtensions.Contains(association))
              notConfiguredAssociation.Add(association);
          }

          if (notConfiguredAssociation.Any())
          {
            _notificationService.Publish($"You have provisioned a speed dial, but no line extension mappings for {String.Join(",", notConfiguredAssociation)}.{Environment.NewLine}Button Board will not display calls made on these extensions", NotificationLevel.Alert);

            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Each CDT speed dial on the board needs its PreferredLine to equal the ExtensionName of some
    /// CDT extension button on the board. For example, unmatched dials A and B give "Unable to save
    /// layout: A, B's preferred lines must be provisioned"; a single name uses "line".
    /// </summary>
    private bool VerifyCdtSpeedDialButtons()
    {
      var extensionLookUp = ViewModel.Buttons
          .Select(x => x.SelectedCallButton)
          .OfType<CdtExtensionCallButton>()
          .Select(x => x.ExtensionName)
          .ToHashSet();

      var unprovisionedSpeedDials = ViewModel.Buttons
          .Select(x => x.SelectedCallButton)
          .OfType<CdtSpeedDialCallButton>()
          .Where(x => !extensionLookUp.Contains(x.PreferredLine))
          .Select(x => x.Name)
          .Distinct()
          .ToList();

      if (unprovisionedSpeedDials.Any())
      {
        _notificationService.Publish("Unable to save layout: " + string.Join(", ", unprovisionedSpeedDials) + "'s preferred line" + (unprovisionedSpeedDials.Count == 1 ? "" : "s") + " must be provisioned", NotificationLevel.Alert);

        return false;
      }

      return true;
    }

    /// <summary>
    /// The preference object is serialized before anything changes. That snapshot is compared
    /// afterwards to skip saves with no changes, and is deserialized to restore the cache when the
    /// server rejects the save. Checks run in this order: loaded state, preference data, user info,
    /// and then both layout validations.
    /// </summary>
    private async void OnSave()
    {
      if (!_isLoaded)
      {
        return;
      }

      var contact = _buttonBoardPreferenceCacheService.ButtonBoard;
      var currentSettings = JsonConvert.SerializeObject(contact);
      if (contact == null)
      {
        return;
      }

      var properties = contact.GetType().GetProperties();
      if (_userInfoCacheService?.Value == null)
      {
        return;
      }

      // The migrated flag is set before the slots are written, so the DORBEDEX board always saves
      // through the keyed Configuration map instead of the per-slot properties.
      if (string.Equals(ViewModel.BoardName, "C9ButtonBoard") && !contact.IsC9ButtonBoardMigrated)
      {
        contact.IsC9ButtonBoardMigrated = true;
      }

      if (!VerifyContactCallButtons() || !VerifyCdtSpeedDialButtons())
      {
        return;
      }

      // Writes every slot from 1 to TotalButtonCount. Passing null properties selects the keyed
      // Configuration path.
      foreach (var num in Enumerable.Range(1, ViewModel.TotalButtonCount))
      {
        SaveButton(contact.IsC9ButtonBoardMigrated ? null : properties, num, contact);
      }

      // Custom labels are copied from the go-to-page buttons shown in the palette into
      // GoToPageButtons by page number. The non-null labels are then stored in the preference map
      // under each button's Key.
      if (string.Equals("C9ButtonBoard", ViewModel.BoardName))
      {
        foreach (var gotoPageButton in ViewModel.CallButtons.OfType<GoToPageCallButton>())
        {
          if (!String.IsNullOrEmpty(gotoPageButton.CustomLabel))
            GoToPageButtons.First(x => x.Number == gotoPageButton.Number).CustomLabel = gotoPageButton.CustomLabel;
        }

        foreach (var gotoPageButton in GoToPageButtons)
        {
          if (gotoPageButton.CustomLabel != null)
            contact.ButtonCustomLabelGoto[gotoPageButton.Key] = gotoPageButton.CustomLabel;
        }
      }

      ViewModel.SelectedButton = null;
      ViewModel.SelectedCallButton = null;
      // Remembers the chosen page so it can be reselected after the reload that follows a save.
      _currentPage = ViewModel.TargetPage;

      ViewModel.Saved = SaveStatus.Hidden;
      var newSettings = JsonConvert.SerializeObject(_buttonBoardPreferenceCacheService.ButtonBoard);
      // When the serialized settings are unchanged, no request is sent. The status is marked saved
      // and the post-save reload runs directly.
      if (string.CompareOrdinal(currentSettings, newSettings) == 0)
      {
        ViewModel.Saved = SaveStatus.Saved;
        OnButtonBoardPreferenceSaved();
      }
      else
      {
        var result = await _buttonBoardPreferenceCacheService.SaveAsync();
        // On a 200 response only the status is updated. A null result falls through to the generic
        // error branch.
        if (result != null && result.Status == 200)
        {
          ViewModel.Saved = SaveStatus.Saved;
        }
        else if (result != null && result.Status == 409) // concurrency issue
        {
          // On a 409 response, the local cache is restored from the snapshot and the server copy
          // is fetched. If that fetch succeeds, its first record is offered to the user as a
          // refresh.
          _buttonBoardPreferenceCacheService.RevertButtonBoard(JsonConvert.DeserializeObject<DrariRia.Dto.ButtonBoard>(currentSettings));
          ViewModel.Saved = SaveStatus.Error;

          var response = await _buttonBoardPreferenceCacheService.GetAsync(_userInfoCacheService.Value.UserName, new CancellationTokenSource());
          if (response.IsSuccessStatusCode)
          {
            PromptUserForButtonBoardRefresh(response.Data.First());
          }
        }
        else
        {
          _buttonBoardPreferenceCacheService.RevertButtonBoard(JsonConvert.DeserializeObject<DrariRia.Dto.ButtonBoard>(currentSettings));
          ViewModel.Saved = SaveStatus.Error;
        }
      }
    }

    /// <summary>
    /// A missing local version counts as -1, so any server version of 0 or more triggers the
    /// prompt. The prompt appears only when the server version is strictly higher.
    /// </summary>
    private async Task OnSyncButtonBoardVersion(object sender, EventArgs args)
    {
      var response = await _buttonBoardPreferenceCacheService.GetAsync(_userInfoCacheService.Value.UserName, new CancellationTokenSource());
      var localVersion = _buttonBoardPreferenceCacheService.ButtonBoard.Version ?? -1;
      if (response.IsSuccessStatusCode)
      {
        if (localVersion < response.Data.First().Version) PromptUserForButtonBoardRefresh(response.Data.First());
      }
    }

    private void PromptUserForButtonBoardRefresh(DrariRia.Dto.ButtonBoard data)
    {
      var response = _dialogService.ShowDialogCustomSingleButton("Button Board Updated by Admin",
          "Your button board has been updated by your Admin via the DORBEDEX Portal. These updates might affect your current setup. Please take a moment to check your layout after clicking refresh and adjust if needed.",
          "Refresh", DrameNix.Common.Events.DialogType.RefreshButtonBoard);

      // The server data is applied only if the user explicitly clicks the button. The cache is
      // then re-initialized and the cache service is asked to invoke its saved event.
      if (response.HasValue && response.Value)
      {
        _buttonBoardPreferenceCacheService.InitData(data);
        ViewModel.Saved = SaveStatus.Hidden;
        _buttonBoardPreferenceCacheService.InvokeButtonBoardPreferenceSavedEvent();
      }
    }

    /// <summary>
    /// Reloads everything and reselects the page remembered by OnSave, or page "1". Pages and slots
    /// are left dirty only after a failed save, which keeps the save command enabled so the user
    /// can try again. The status banner is hidden at the end.
    /// </summary>
    private void OnButtonBoardPreferenceSaved()
    {
      Refresh();
      ViewModel.TargetPage = ViewModel.Pages.FirstOrDefault(p => p.Name == (_currentPage?.Name ?? "1"));
      foreach (var page in ViewModel.Pages)
      {
        page.IsDirty = ViewModel.Saved == SaveStatus.Error;
      }

      foreach (var button in ViewModel.Buttons)
      {
        button.IsDirty = ViewModel.Saved == SaveStatus.Error;
      }

      ViewModel.SaveLayoutCommand.RaiseCanExecuteChanged();
      ViewModel.Saved = SaveStatus.Hidden;
    }

    /// <summary>
    /// Discards unsaved edits by reloading from the cache. When any page is dirty, this also resets
    /// the target page to the first page.
    /// </summary>
    private void OnCancel()
    {
      Refresh(isCancel: true);
    }

    /// <summary>
    /// Posts the content re-render to the dispatcher, then rebuilds the palette in a fixed order:
    /// connect buttons, group buttons, a separator, and then board-specific buttons. If any page is
    /// dirty, the page list is rebuilt from scratch, which drops any edited labels. Slots are
    /// rebuilt only when a board name is known, and InitializeViewModel then returns the view to
    /// page 1.
    /// </summary>
    public void Refresh(bool isCancel = false)
    {
      _dispatcherProvider.Dispatcher.BeginInvoke((Action)(OnDeviceInitialized));

      var list = new List<ICallButton>();
      AddGotoPageButtons();

      if (ViewModel.Pages != null && ViewModel.Pages.Any(p => p.IsDirty))
      {
        ViewModel.Pages = new ObservableCollection<Page>(Enumerable.Range(1, _userInfoCacheService.Value.MaxButtonBoardPages())
          .Select(p => new Page()
          {
            Name = $@"{p}",
            CustomLabel = GoToPageButtons.FirstOrDefault(g => g.Number == p)?.CustomLabel
          })
          .ToList());

        // When cancelling, the first page is chosen even if a target page was already set.
        if ((ViewModel.TargetPage == null) | isCancel)
          ViewModel.TargetPage = ViewModel.Pages.First();
      }

      if (_userInfoCacheService?.Value == null)
      {
        return;
      }

      //Connect
      AddConnectButtons(list);
      AddGroupButtons(list);
      list.Add(new SeparatorCallButton(_logService));

      if (string.Equals("C9ButtonBoard", ViewModel.BoardName))
      {
        // The PBX and CDT product checks are separate ifs. A product that is neither adds no line
        // buttons, only the common ones below.
        if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
        {
          AddPbxButtons(list);
          AddConferenceButton(list);
          AddMuteC2CButton(list);
          AddLaunchDialPadButton(list);
        }

        if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CDT)
        {
          AddCdtButtons(list);
          AddLaunchDialPadButton(list, true);
        }

        AddFloatButton(list);
        AddPrivacyButton(list);
        AddRdPrivacyButton(list);
        AddAdjustVolumeButton(list);
        AddSilenceShoutDownButton(list);
        AddSilenceAllButton(list);
        AddToggleSilenceAdjustButton(list);
        AddIntercomDoNotDisturbButton(list);
        AddFocusModeButton(list);

        // The intercom directory button needs both the operator-monitor application type and
        // dynamic intercom enabled. Missing read-only settings count as disabled.
        if (_userPreferenceCacheService.ApplicationType == ApplicationType.OperatorMonitorDesktopApp)
          if (_userInfoCacheService.Value.ReadOnlySettings?.DynamicIntercomEnabled ?? false) AddIntercomDirectoryButton(list);

        if (_userPreferenceCacheService.General.AudioHistoryEnable)
          AddPlaybackButton(list);

        list.Add(new SeparatorCallButton(_logService));
      }
      else
      {
        AddAuxiliaryButtons(list);
      }

      // The palette is replaced as a new collection, so go-to-page buttons are absent until
      // SetPageButtons posts RefreshGoToPagebuttons.
      ViewModel.CallButtons = new ObservableCollection<ICallButton>(list);

      if (!string.IsNullOrEmpty(ViewModel.BoardName))
      {
        InitializeViewModel(ViewModel.CallButtons);
      }

      // Pages are created on the first refresh. Later refreshes only copy labels from the
      // go-to-page buttons, and clear the dirty flag on the target page after copying its label to
      // CurrentCustomPageLabel.
      if (ViewModel.Pages == null)
      {
        ViewModel.Pages = new ObservableCollection<Page>(Enumerable.Range(1, _userInfoCacheService.Value.MaxButtonBoardPages())
          .Select(p => new Page()
          {
            Name = $@"{p}",
            CustomLabel = GoToPageButtons.FirstOrDefault(g => g.Number == p)?.CustomLabel
          })
          .ToList());

        if (ViewModel.TargetPage == null)
          ViewModel.TargetPage = ViewModel.Pages.First();
      }
      else
      {
        foreach (var page in ViewModel.Pages)
        {
          var customLabel = GoToPageButtons.FirstOrDefault(g => $@"{g.Number}" == page.Name)?.CustomLabel;
          page.CustomLabel = customLabel;
          if (ViewModel.TargetPage == page)
          {
            ViewModel.CurrentCustomPageLabel = page.CustomLabel;
            page.IsDirty = false;
          }
        }
      }
    }

    private void AddConferenceButton(List<ICallButton> callButtons)
    {
      // Needs both the specific PBX provider value tested here and a conference type of exactly 1.
      if (_sipConfigSettings.PbxProvider == PbxProviders.Enghouse && _userPreferenceCacheService.Pbx.ConferenceType == 1)
      {
        var conference = new ConferenceCallButton(_logService);
        callButtons.Add(conference);
      }
    }

    private void AddPbxButtons(List<ICallButton> callButtons)
    {
      // Adds nothing until the PBX is initialized. The extensions and the contacts each get a
      // trailing separator, and only when that group is non-empty.
      if (_buttonBoardManager.PbxInitialized)
      {
        if (_buttonBoardButtonStorage.Extensions.Any())
        {
          foreach (var ext in _buttonBoardButtonStorage.Extensions)
          {
            callButtons.Add(new ExtensionCallButton(_logService, ext.Key, ext.Name, ButtonBoardButtonClickMode.Latch));
          }

          callButtons.Add(new SeparatorCallButton(_logService));
        }

        if (_buttonBoardButtonStorage.Contacts.Any())
        {
          foreach (var contact in _buttonBoardButtonStorage.Contacts)
          {
            // Every stored contact must implement the preferred-extension interface, because a
            // failed C# cast throws.
            callButtons.Add(new ContactCallButton(_logService, contact.Key, contact.Name, ((IPbxButtonBoardPreferredExtension)contact).DefaultOutboundExtension, ButtonBoardButtonClickMode.Latch));
          }

          callButtons.Add(new SeparatorCallButton(_logService));
        }
      }
    }

    /// <summary>
    /// Speed dials are grouped by their selected extension number, and only provisioned extensions
    /// get buttons. Each extension button has a callback that runs on any of its property changes
    /// and recalculates two flags. AnyLineProvisioned on every speed dial is true when any
    /// extension button is attached to a slot. PreferredLineProvisioned on that extension's speed
    /// dials is true when this extension button is attached.
    /// </summary>
    private void AddCdtButtons(List<ICallButton> callButtons)
    {
      var speedDialButtons = new List<CdtSpeedDialCallButton>();
      var speedDialsPerExtension = new Dictionary<String, List<CdtSpeedDialCallButton>>();

      foreach (var speedDial in _speedDialExtensionManagerFactory.SpeedDials.OfType<ICdtSpeedDialViewModel>())
      {
        var button = new CdtSpeedDialCallButton(_logService, speedDial.C9RefNum, speedDial.ButtonLabel, speedDial.SelectedExtension.DisplayName, ButtonBoardButtonClickMode.Latch);
        speedDialButtons.Add(button);
        if (!speedDialsPerExtension.ContainsKey(speedDial.SelectedExtension.ExtensionNumber))
        {
          speedDialsPerExtension[speedDial.SelectedExtension.ExtensionNumber] = new List<CdtSpeedDialCallButton>();
        }
        speedDialsPerExtension[speedDial.SelectedExtension.ExtensionNumber].Add(button);
      }

      if (speedDialButtons.Any())
      {
        callButtons.AddRange(speedDialButtons);
        callButtons.Add(new SeparatorCallButton(_logService));
      }

      var extensionButtons = new List<CdtExtensionCallButton>();

      var updateCallbacks = new List<Action>();

      foreach (var extension in _speedDialExtensionManagerFactory.Extensions.OfType<ICdtExtensionViewModel>().Where(e => e.IsProvisioned))
      {
        var button = new CdtExtensionCallButton(_logService, extension.ExtensionNumber, extension.DisplayName, extension.Appearances.Count(), ButtonBoardButtonClickMode.Latch);
        extensionButtons.Add(button);
        // For example, if extension 100 is attached and 101 is not, the dials for 100 get
        // PreferredLineProvisioned true, the dials for 101 get false, and every dial gets
        // AnyLineProvisioned true.
        Action updateCallback = () =>
        {
          var anyProvisioned = extensionButtons.Any(x => x.AttachedToButtons.Any());
          speedDialButtons.ForEach(s => s.AnyLineProvisioned = anyProvisioned);

          if (speedDialsPerExtension.TryGetValue(extension.ExtensionNumber, out var dialsPerExtension))
          {
            var provisioned = button.AttachedToButtons.Any();
            dialsPerExtension.ForEach(c => c.PreferredLineProvisioned = provisioned);
          }
        };
        updateCallbacks.Add(updateCallback);
        button.PropertyChanged += (_, _2) => updateCallback();
      }

      if (extensionButtons.Any())
      {
        callButtons.AddRange(extensionButtons);
        callButtons.Add(new SeparatorCallButton(_logService));

        // The callbacks run once only after every extension button exists, because each callback
        // reads the complete extensionButtons list.
        updateCallbacks.ForEach(x => x());
      }
    }

    /// <summary>
    /// With null properties, which is the migrated format, the slot number is the key in the
    /// Configuration map: an empty slot's entry is removed and a filled slot stores its ToConfig
    /// result. In the other format, reflection sets properties named from the slot number. For
    /// example, slot 7 uses "Ptt7" for the key and "Ptt7Ltch" for LatchOn, and a property that does
    /// not exist is skipped.
    /// </summary>
    private void SaveButton(PropertyInfo[] properties, int number, DrariRia.Dto.ButtonBoard data)
    {
      if (properties == null)
      {
        var board = ViewModel.Buttons.FirstOrDefault(x => x.Number == number);
        if (board?.SelectedCallButton == null)
        {
          if (data.Configuration.TryGetValue((uint)number, out var _))
          {
            data.Configuration.Remove((uint)number);
          }

          return;
        }

        data.Configuration[(uint)number] = board.ToConfig();

        return;
      }

      var buttonProperty = properties.FirstOrDefault(x => x.Name.Equals($"Ptt{number}"));
      var buttonLatchOnProperty = properties.FirstOrDefault(x => x.Name.Equals($"Ptt{number}Ltch"));
      var button = ViewModel.Buttons.FirstOrDefault(x => x.Number == number);

      if (button == null)
      {
        return;
      }

      if (buttonProperty != null)
      {
        buttonProperty.SetValue(data, button.SelectedCallButton?.Key);
      }

      if (buttonLatchOnProperty != null)
      {
        buttonLatchOnProperty.SetValue(data, button.LatchOn);
      }
    }

    /// <summary>
    /// Wraps out-of-range pages: with 25 pages, 0 becomes 25 and 26 becomes 1. The selection is
    /// cleared before the slots are swapped. The go-to-page and intercom directory updates are
    /// posted to the dispatcher, so they run after the current UI work.
    /// </summary>
    private void SetPageButtons(int pageNumber)
    {
      var maxPageNumber = _userInfoCacheService.Value.MaxButtonBoardPages();

      if (pageNumber < 1)
      {
        pageNumber = maxPageNumber;
      }

      if (pageNumber > maxPageNumber)
      {
        pageNumber = 1;
      }

      ViewModel.SelectedButton = null;
      ViewModel.SelectedCallButton = null;
      var range = GetRange(pageNumber);
      ViewModel.CurrentPage = pageNumber;
      ViewModel.CurrentPageButtons = new ObservableCollection<BoardButton>(ViewModel.Buttons.Skip(range.Item1).Take(24));

      _dispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
      {
        RefreshGoToPagebuttons(pageNumber);
        RefreshIntercomDirectoryButton(pageNumber);
      }));
    }

    /// <summary>
    /// Adds or removes the dirty-change handler. InitializeViewModel pairs both calls so each live
    /// slot has the handler exactly once.
    /// </summary>
    private void UpdateButtonRegistry(IEnumerable<BoardButton> buttons, bool register)
    {
      foreach (var boardButton in buttons)
      {
        if (register)
        {
          boardButton.IsDirtyChanged += NotifyIsDirty;
        }
        else
        {
          boardButton.IsDirtyChanged -= NotifyIsDirty;
        }
      }
    }

    /// <summary>
    /// Only a change to dirty re-evaluates the save command. A change back to clean is handled by
    /// OnButtonBoardPreferenceSaved, which raises it explicitly.
    /// </summary>
    private void NotifyIsDirty(object sender, EventArgs e)
    {
      if (sender is BoardButton b && b.IsDirty)
      {
        ViewModel.SaveLayoutCommand.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Removes every go-to-page button from the palette and adds back the ones that apply. The
    /// page-1 button shows whenever another page is viewed. A later page's button shows only if
    /// that page has an assignment and is not the current page. The current page's own button is
    /// always added, but hidden. A button cannot be selected when the current page already holds
    /// its key.
    /// </summary>
    private void RefreshGoToPagebuttons(int pageNumber)
    {
      //Remove from viewmodel if exist already
      foreach (var existingGoToPageButton in ViewModel.CallButtons.OfType<GoToPageCallButton>().ToList())
      {
        ViewModel.CallButtons.Remove(existingGoToPageButton);
      }

      // For example, viewing page 2 with only page 3 filled gives go-to 1 visible, go-to 2 added
      // but hidden, go-to 3 visible, and go-to 4 omitted.
      if (GoToPageButtons.Any())
      {
        Dictionary<int, IList<BoardButton>> allPageButtons = new Dictionary<int, IList<BoardButton>>();
        for (int i = 1; i <= _userInfoCacheService.Value.MaxButtonBoardPages(); i++)
        {
          allPageButtons[i] = ViewModel.Buttons
            .Skip((i - 1) * 24)
            .Take(24)
            .ToList();
        }
        foreach (var gotoPageButton in GoToPageButtons)
        {
          var page = ViewModel.Pages.FirstOrDefault(p => p.Name == $@"{gotoPageButton.Number}");
          if (page != null)
            page.CustomLabel = gotoPageButton.CustomLabel;

          if (gotoPageButton.Number == 1)
          {
            gotoPageButton.IsVisible = pageNumber != 1;
          }
          else
          {
            gotoPageButton.IsVisible = allPageButtons[gotoPageButton.Number].Any(b => b.SelectedCallButton != null)
              && pageNumber != gotoPageButton.Number;
          }

          gotoPageButton.IsSelectable = !allPageButtons[pageNumber].Any(b => b.SelectedCallButton != null && b.SelectedCallButton.Key == gotoPageButton.Key);
          if (gotoPageButton.IsVisible || pageNumber == gotoPageButton.Number)
          {
            ViewModel.CallButtons.Add(gotoPageButton);
          }
        }
      }
    }

    /// <summary>
    /// Does nothing when the palette has no intercom directory button. Otherwise the button can be
    /// selected only while no slot on the given page already holds it.
    /// </summary>
    private void RefreshIntercomDirectoryButton(int pageNumber)
    {
      var intercomDirectoryButton = ViewModel.CallButtons.OfType<IntercomDirectoryButton>().FirstOrDefault();

      if (intercomDirectoryButton == null)
        return;

      var currentButtons = ViewModel.Buttons.Skip((pageNumber - 1) * 24).Take(24);
      intercomDirectoryButton.IsSelectable = currentButtons.All(b => b.SelectedCallButton?.Key != intercomDirectoryButton.Key);
    }

    /// <summary>
    /// Empties the slots and zeroes the count.
    /// </summary>
    private void Uninitialize()
    {
      ViewModel.Buttons.Clear();
      ViewModel.TotalButtonCount = 0;
    }
  }
}
