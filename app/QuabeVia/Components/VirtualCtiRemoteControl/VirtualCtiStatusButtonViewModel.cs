/*
 * Holds bindable state for one entry: its index, labels, a reference number, the latest call
 * status code and reason, and a list of status messages. A sorted collection view shows those
 * messages newest first. A call status is accepted only if it is not older than every message
 * already in the list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using DrariRia.Dto;
using Prism.Mvvm;

namespace QuabeVia.Components.VirtualCtiRemoteControl
{
	public class VirtualCtiStatusButtonViewModel : BindableBase
	{
		readonly IVirtualCtiRemoteControlService _virtualCtiRemoteControlService;
		uint _index;
		StatusCode? _lastStatusCode;
		StatusReason? _lastStatusReason;
		string _topLabel;
		StatusMessage _selectedMessage;
		string _lastStatusLabel;

		public VirtualCtiStatusButtonViewModel(IVirtualCtiRemoteControlService virtualCtiRemoteControlService, uint index, string topLabel, string c9RefNumber)
		{
			_virtualCtiRemoteControlService = virtualCtiRemoteControlService;

			_index = index;
			C9RefNumber = c9RefNumber;
			TopLabel = topLabel;

			CallStatusMessages = new ObservableCollection<StatusMessage>();
			// The sort is applied to the view, not the collection. CallStatusMessages keeps
			// insertion order, while bound controls show the highest TimestampReceived first.
			CallStatusMessagesCollectionView = CollectionViewSource.GetDefaultView(CallStatusMessages);
			CallStatusMessagesCollectionView.SortDescriptions.Add(new SortDescription
			{
				Direction = ListSortDirection.Descending,
				PropertyName = "TimestampReceived"
			});
		}

		public uint Index
		{
			get { return _index; }
			private set
			{
				if (SetProperty(ref _index, value))
					_index = value;
			}
		}

		public string TopLabel
		{
			get { return _topLabel; }
			set
			{
				if (SetProperty(ref _topLabel, value))
					_topLabel = value;
			}
		}

		public string C9RefNumber { get; }

		public StatusCode? LastStatusCode
		{
			get { return _lastStatusCode; }
			private set { SetProperty(ref _lastStatusCode, value); }
		}

		public StatusReason? LastStatusReason
		{
			get { return _lastStatusReason; }
			private set { SetProperty(ref _lastStatusReason, value); }
		}

		public string LastStatusLabel
		{
			get { return _lastStatusLabel; }
			set { SetProperty(ref _lastStatusLabel, value); }
		}

		public ObservableCollection<StatusMessage> CallStatusMessages { get; }
		public ICollectionView CallStatusMessagesCollectionView { get; }

		public StatusMessage SelectedMessage
		{
			get { return _selectedMessage; }
			set
			{
				if (SetProperty(ref _selectedMessage, value))
					_selectedMessage = value;
			}
		}

		public bool TryUpdateStatus(CallStatus callStatus)
		{
			// Equal timestamps count as current. If the newest stored message has TsNow 100, a
			// status with TsNow 100 or 105 updates the code and reason, and 99 is ignored and
			// returns false.
			if (callStatus.TsNow >=
				CallStatusMessages.Max((a) => a.TsNow))
			{
				LastStatusCode = callStatus.CallStatusCode;
				LastStatusReason = callStatus.StatusChangeCode;

				// The message list itself is not changed here; only LastStatusCode and
				// LastStatusReason are updated.
				return true;
			}

			return false;
		}
	}
}
