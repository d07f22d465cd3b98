/*
 * Drives the virtual remote-control window. It builds the button and status lists from the button
 * store and the CDT extensions, sends initiate and release requests through the virtual
 * controller, and receives status, reject and incoming messages as a registered listener.
 * OpenVirtualBoard must run first, since it rebuilds the lists and fetches the controller that
 * InitiateCall and ReleaseCall use; closing the window or Dispose drops that controller again.
 * Collection changes from incoming messages are queued on the dispatcher. Two collection views
 * filter the lists, one by search text and one by hiding offline statuses.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using C9CallTypes.CloudDialTone.Contracts.Services;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.PartialSave;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.Services;
using QuabeVia.Components.RemoteControl.Controllers;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using ReleaseCall = DrariRia.Dto.ReleaseCall;


namespace QuabeVia.Components.VirtualCtiRemoteControl;

public class VirtualCtiRemoteControlService : BindableBase, IVirtualCtiRemoteControlService, IVirtualCtiRemoteControlListener, IDisposable
{
	private readonly IRemoteControllerManager _remoteControllerManager;
	private VirtualRemoteControllerSend _virtualCtiController;
	private readonly IButtonStore _buttonStore;
	private readonly ICdtManager _cdtManager;
	private readonly ICollectionView _collectionView;
	private readonly IDispatcherProvider _dispatcherProvider;
	private readonly IVirtualCtiRemoteControlInteropService _virtualCtiRemoteControlInteropService;
	private readonly IVirtualCtiRemoteControlView _virtualCtiRemoteControlView;
	private VirtualCtiRemoteControlView _virtualCtiRemoteControlWindow;
	private VirtualCtiStatusButtonViewModel _selectedStatusButton;
	private string _rejectMessage;
	private bool _errorMessageClosed;
	private string _searchText;
	private bool _isCallStatusTab;
	private bool _isIncomingMessagesTab;
	
	
	/// <summary>
	/// These are the statuses the status filter treats as offline: no status at all,
	/// HttpAsleepResponse, and the enum's default value.
	/// </summary>
	private readonly StatusCode?[] _offLineStatuses = new StatusCode?[3]{null, StatusCode.HttpAsleepResponse, default(StatusCode)};
	/// <summary>
	/// Starts true, so the status panel hides offline buttons from the first open.
	/// </summary>
	private bool _showOnlyActiveButtonStatuses = true;
        
	public ObservableCollection<VirtualCtiButtonViewModel> AvailableButtons { get; }  = new ObservableCollection<VirtualCtiButtonViewModel>(); 
	public ObservableCollection<VirtualCtiStatusButtonViewModel> ButtonsStatus { get; } = new ObservableCollection<VirtualCtiStatusButtonViewModel>();        
	
	public ObservableCollection<ReceivedMessage> ReceivedMessages { get; } =  new ObservableCollection<ReceivedMessage>();
        
	public VirtualCtiRemoteControlService(
		IVirtualCtiRemoteControlInteropService virtualCtiRemoteControlInteropService,
		IVirtualCtiRemoteControlView virtualCtiRemoteControlView, 
		IRemoteControllerManager remoteControllerManager,
		IButtonStore buttonStore,
		IDispatcherProvider dispatcherProvider, 
		INotificationViewModel notificationViewModel, ICdtManager cdtManager)
	{
		_virtualCtiRemoteControlInteropService = virtualCtiRemoteControlInteropService;
		// Callbacks can arrive as soon as the service registers. Before OpenVirtualBoard has
		// filled ButtonsStatus, they find no button and are dropped.
		_virtualCtiRemoteControlInteropService.RegisterListener(this);
		_virtualCtiRemoteControlView = virtualCtiRemoteControlView;
		_buttonStore = buttonStore;
		_dispatcherProvider = dispatcherProvider;
		NotificationViewModel = notificationViewModel;
		_cdtManager = cdtManager;
		_remoteControllerManager = remoteControllerManager;

		CloseCommand = new DelegateCommand(CloseVirtualConnection);
		DismissMessageCommand = new DelegateCommand(DismissErrorMessage);
		SearchCommand = new DelegateCommand(OnSearch);

		_collectionView = CollectionViewSource.GetDefaultView(AvailableButtons);
		_collectionView.Filter += o =>
		{
			// Matching is case-insensitive on the label or the call type name; for example,
			// SearchText "PB" becomes "pb" and matches a Pbx button. The filter reruns only when
			// SearchCommand refreshes the view, not when SearchText changes.
			if (!string.IsNullOrWhiteSpace(SearchText) && o is VirtualCtiButtonViewModel buttonViewModel)
			{
				var query = SearchText.ToLower();
				return buttonViewModel.TopLabel.ToLower().Contains(query) || buttonViewModel.CallType.ToString().ToLower().Contains(query);
			}
				
			return true;
		};
		
		StatusButtonCollectionView = CollectionViewSource.GetDefaultView(ButtonsStatus);
		
		StatusButtonCollectionView.Filter += o =>
		{
			if (_showOnlyActiveButtonStatuses && o is VirtualCtiStatusButtonViewModel buttonViewModel)
			{
				return !_offLineStatuses.Contains(buttonViewModel.LastStatusCode); 
			}
				
			return true;
		};
	}

	public bool IsCallStatusTab
	{
		get => _isCallStatusTab;
		set => SetProperty(ref _isCallStatusTab, value);
	}

	public bool IsIncomingMessagesTab
	{
		get => _isIncomingMessagesTab;
		set => SetProperty(ref _isIncomingMessagesTab, value);
	}

	public void AddIncomingMessage(object message)
	{
		// The add is queued on the dispatcher. Both the JSON and the timestamp are produced when
		// the queued action runs, not when the message arrived.
		_dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
		{
			ReceivedMessages.Add(new ReceivedMessage()
			{
				Message = message.ToFormattedJson(),
				MessageType = message.GetType().Name,
				TimestampReceived = DateTime.Now
			});
		}));
	}
	
	public void ActiveStatusMessageAction(ActiveStatus activeStatus)
	{
		// Each active call updates the status button with the same reference number, and calls
		// with no matching button are skipped. The updates run on the calling thread and only the
		// refresh is queued, so the offline filter re-reads LastStatusCode.
		foreach (var activeCall in activeStatus.ActiveCalls)
		{
			ButtonsStatus.FirstOrDefault(x => x.C9RefNumber == activeCall.ConnectionId.C9RefNumber)?.TryUpdateStatus(activeCall);
		}
		
		_dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
		{
			StatusButtonCollectionView.Refresh();
		}));
	}

	private void CloseVirtualConnection()
	{
		// After this, InitiateCall and ReleaseCall have no controller until OpenVirtualBoard
		// fetches one again.
		_remoteControllerManager.RemoveVirtualController();
		_virtualCtiController = null;
	}

	public ICollectionView StatusButtonCollectionView { get; }


	public VirtualCtiStatusButtonViewModel SelectedStatusButton
	{
		get => _selectedStatusButton;
		set => SetProperty(ref _selectedStatusButton, value);
	}

	public string SearchText
	{
		get => _searchText;
		set => SetProperty(ref _searchText, value);
	}

	public ICommand CloseCommand { get; set; }
	
	public INotificationViewModel NotificationViewModel { get; }
	
	public ICommand DismissMessageCommand { get; }

	public ICommand SearchCommand { get; set; }

	public string RejectMessage
	{
		get => _rejectMessage;
		private set => SetProperty(ref _rejectMessage, value);
	}

	public bool ErrorMessageClosed
	{
		get => _errorMessageClosed;
		private set => SetProperty(ref _errorMessageClosed, value);
	}

	public void OpenVirtualBoard()
	{
		// The first call casts the injected view to the window and binds its view model to this
		// service. Later calls reshow the same window, which the window's own closing handler
		// hides rather than closes.
		if (_virtualCtiRemoteControlWindow == null)
		{
			_virtualCtiRemoteControlWindow = (VirtualCtiRemoteControlView)_virtualCtiRemoteControlView;
			_virtualCtiRemoteControlView.ViewModel.Init(this);
			_virtualCtiRemoteControlWindow.Show(); 
		}
		else
		{
			_virtualCtiRemoteControlWindow.Visibility = Visibility.Visible;
			_virtualCtiRemoteControlWindow.Focus();
		}
		
		// Both lists are rebuilt on every open. The status panel must be built after the button
		// list because it copies index, label and reference number from it.
		InitializeAvailableButtons();
		InitializeStatusPanel();
		IsCallStatusTab = true;
		
		// The controller is fetched again on every open because closing sets the field to null.
		_virtualCtiController = (VirtualRemoteControllerSend) _remoteControllerManager.GetVirtualController();
	}

	public void AddStatusMessage<T>(string c9RefNumber, T message) where T : class
	{
		// The reject banner is reset before the button lookup, so any status message, even one for
		// an unknown reference number, hides the previous reject text.
		RejectMessage = string.Empty;
		ErrorMessageClosed = false;
		
		var lastStatus = string.Empty;
		var statusCode = "";
		var statusReason = "";
		long? tsNow = null;
		
		var buttonStatus = ButtonsStatus.FirstOrDefault(b => b.C9RefNumber == c9RefNumber);
		if (buttonStatus == null)
		{
			return;
		}
		
		// A reject fills code, reason and the banner, and a call status fills code, change code
		// and TsNow. ShortStatus is the two parts joined by a space. Any other type keeps empty
		// strings and a null TsNow but is still logged with its JSON.
		if (message is RejectMessage rejectMessage)
		{
			lastStatus = rejectMessage.RejectionCode + " " + rejectMessage.RejectionReason;
			statusCode = rejectMessage.RejectionCode.ToString();
			statusReason = rejectMessage.RejectionReason;
			RejectMessage = $"Reject message received: {rejectMessage.RejectionCode} {rejectMessage.RejectionReason}";
		}

		if (message is CallStatus callStatus)
		{
			statusCode = callStatus.CallStatusCode.ToString();
			statusReason = callStatus.StatusChangeCode.ToString();
			lastStatus = callStatus.CallStatusCode + " " + callStatus.StatusChangeCode;
			tsNow = callStatus.TsNow;
		}

		// MessageType comes from the type argument T, not from the message's runtime type.
		var statusMessage = new StatusMessage()
		{
			MessageType = typeof(T).Name,
			TimestampReceived = DateTime.Now,
			TsNow = tsNow,
			StatusCode = statusCode,
			StatusReason = statusReason,
			ShortStatus = lastStatus,
			Message = message.ToFormattedJson()
		};

		_dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
		{
			// DeferRefresh applies the label, log entry and status update together when the block
			// ends. The Refresh afterwards reapplies the offline filter to the updated
			// LastStatusCode.
			using (StatusButtonCollectionView.DeferRefresh())
			{
				buttonStatus.LastStatusLabel = lastStatus;
				buttonStatus.CallStatusMessages.Add(statusMessage);
				
				if (message is CallStatus callStatus )
				{
					buttonStatus.TryUpdateStatus(callStatus);
				}
			}

			StatusButtonCollectionView.Refresh();
		}));
	}
	
	private void DismissErrorMessage()
	{
		ErrorMessageClosed = true;
	}
	
	private void OnSearch()
	{
		_collectionView.Refresh();
	}

	private void InitializeStatusPanel()
	{
		// Status buttons are recreated, so their message logs start empty each time the board
		// opens.
		ButtonsStatus.Clear();
		
		foreach (var availableButton in AvailableButtons)
		{
			ButtonsStatus.Add(new VirtualCtiStatusButtonViewModel(this, availableButton.Index, availableButton.TopLabel, availableButton.C9RefNumber));
		}
	}

	private void InitializeAvailableButtons()
	{
		AvailableButtons.Clear();
		var index = (uint)1;
		
		// Only PBX buttons come from the button store. Every appearance of every CDT extension is
		// added after them, each with its own privacy-lock flag.
		foreach (var dialPadItem in _buttonStore.Buttons.Where(b => b.CallType == CallType.Pbx))
		{
			AvailableButtons.Add(new VirtualCtiButtonViewModel(this, index, dialPadItem.C9RefNum, false)
			{
				TopLabel = dialPadItem.ButtonLabel,
				AudioDeviceTarget = dialPadItem.AudioDeviceType,
				Data = dialPadItem.ButtonContentString,
				CallType = dialPadItem.CallType,
			});
		}

		foreach (var extension in _cdtManager.Extensions.SelectMany(x => x.Appearances))
		{
			AvailableButtons.Add(new VirtualCtiButtonViewModel(this, index, extension.C9RefNum, extension.ShowPrivacyLock)
			{
				TopLabel = extension.ButtonLabel,
				AudioDeviceTarget = extension.AudioDeviceType,
				Data = extension.ButtonContentString,
				CallType = extension.CallType,
			});
		}
	}

	public bool ShowOnlyActiveButtonStatuses
	{
		get => _showOnlyActiveButtonStatuses;
		set
		{
			// Changing the toggle refreshes the status view at once, unlike the search filter.
			if (SetProperty(ref _showOnlyActiveButtonStatuses, value))
			{
				_showOnlyActiveButtonStatuses = value;
				StatusButtonCollectionView.Refresh();
			}
		}
	}

	public void InitiateCall(string c9RefNum, bool privacyOn)
	{
		// Only the InitiateCall part of the message is set; the message then goes to the
		// controller fetched by OpenVirtualBoard, with no cancellation.
		var message = new IncomingMessage()
		{
			InitiateCall = new InitiateCall()
			{
				PrivacyOn = privacyOn,
				ConnectionId = new ConnectionId()
				{
					C9RefNumber = c9RefNum
				}
			}
		};

		_virtualCtiController.BreakupMessage(message, CancellationToken.None);
	}

	public void ReleaseCall(string c9RefNum)
	{
		var message = new IncomingMessage()
		{
			ReleaseCall = new ReleaseCall()
			{
				ConnectionId = new ConnectionId()
				{
					C9RefNumber = c9RefNum
				}
			}
		};

		_virtualCtiController.BreakupMessage(message, CancellationToken.None);
	}

	public void Dispose()
	{
		// Unregisters first, so the interop service stops calling this listener before the
		// controller is removed.
		_virtualCtiRemoteControlInteropService.UnRegisterListener(this);
		CloseVirtualConnection();
	}
}
