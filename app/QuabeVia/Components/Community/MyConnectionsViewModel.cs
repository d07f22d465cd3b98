/*
 * Loads the user's connections from the button connection manager and shows them through a
 * filtered, optionally grouped collection view. The view is narrowed by category flags (group,
 * intercom, hoot, TV audio) and by a search string. LoadedCommand runs Initialize; the category
 * setters, the grouping toggles and the search command each end in a view refresh that runs
 * OnFilter for every item. The shared _suppressFreshView flag holds off filtering, regrouping and
 * selection handling while Initialize or ResetView rewrites state. Selecting a connection fetches
 * its button info, and button label events update the matching connection in place.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using C9CallTypes.Intercom.Wpf.Community;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Extensions;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.ProductType;
using DrameNix.Common.Wpf.Services;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Events;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Events;

#endregion

namespace QuabeVia.Components.Community
{
	public class MyConnectionsViewModel : SelectableViewModelBase, IMyConnectionsViewModel
	{
		#region Fields

		private readonly IEventAggregator _eventAggregator;
		private readonly PropertyChangeListener<MyConnectionsViewModel> _propertyChangeListener;
		private readonly IUserInfoCacheService _userInfoCacheService;
		private readonly ISearchHelper _searchHelper;
		private readonly IInvitationService _invitationService;
		private bool _groupByTheirFirms;
		private bool _groupByYourGroups;
		private ConnectionViewModel _selectedConnection;
		private bool _isGroupConnections;
		private SaveStatus _saved;
		private bool _isIntercomConnections;
		/// <summary>
		/// Replaced with a new collection on each successful load and null before the first one,
		/// which is why OnButtonLabelChanged reads it with a null check.
		/// </summary>
		private ObservableCollection<ConnectionViewModel> _connections;
		/// <summary>
		/// Default view of Connections, created with the OnFilter filter on each successful load
		/// and null before it.
		/// </summary>
		private ICollectionView _view;
		/// <summary>
		/// While true, OnFilter hides every item in the group category, and the grouping, search
		/// and selection handlers return early.
		/// </summary>
		private bool _suppressFreshView;
		private bool _isBusy;
		private string _busyText;
		private bool _isHootConnections;
		private bool _isTVAudioConnections;

		#endregion

		#region Constructors

		public MyConnectionsViewModel(
			IEventAggregator eventAggregator, IUserInfoCacheService userInfoCacheService,
			IGatewayService gatewayService,
			IApplicationSizeService applicationSizeService, ISearchHelper searchHelper, IOutlookService outlookService,
			IButtonConnectionManager buttonConnectionManager, IInvitationService invitationService,
			IConnectionCountController connectionCountController, ITraderProductTypeService traderProductTypeService)
		{
			ButtonConnectionManager = buttonConnectionManager;
			OutlookService = outlookService;
			GatewayService = gatewayService;
			_eventAggregator = eventAggregator;
			// The handler runs on whichever thread publishes ButtonLabelChanged.
			_eventAggregator.GetEvent<ButtonLabelChanged>().Subscribe(OnButtonLabelChanged,
				ThreadOption.PublisherThread);
			_userInfoCacheService = userInfoCacheService;
			ApplicationSizeService = applicationSizeService;
			_searchHelper = searchHelper;
			_invitationService = invitationService;
			ConnectionCountController = connectionCountController;
			TraderProductTypeService = traderProductTypeService;
			SearchCommand = new DelegateCommand(OnSearch);

			// Setup Property change listener
			_propertyChangeListener = new PropertyChangeListener<MyConnectionsViewModel>(this);
			// Grouping toggles rebuild the view's group descriptions. A selection change starts
			// the button info fetch without awaiting it, so the listener returns before the data
			// arrives.
			_propertyChangeListener.Subscribe(nameof(GroupByTheirFrims), _ => { OnGroupingChanged(); });
			_propertyChangeListener.Subscribe(nameof(GroupByYourGroups), _ => { OnGroupingChanged(); });
			_propertyChangeListener.Subscribe(nameof(SelectedConnection), _ => { OnSelectedConnectionChanged(); });

			// Set through the field so that ResetView does not run here, before any view exists.
			_isGroupConnections = true;

			// Initialize is awaited inside the handler, but the command returns before loading
			// finishes, and nothing loads unless the view is selected.
			LoadedCommand = new DelegateCommand(async () =>
			{
				if (Selected)
				{
					try
					{
						await Initialize();
					}
					catch (Exception)
					{
						// Exceptions from Initialize stop here and are not rethrown, so the view
						// stays as it was and the busy indicator is turned off.
						IsBusy = false;
					}
				}
			});
		}

		public IGatewayService GatewayService { get; }
		public IOutlookService OutlookService { get; }
		public IConnectionCountController ConnectionCountController { get; }
		public ITraderProductTypeService TraderProductTypeService { get; }


		#endregion

		#region IMyConnectionsViewModel Members

		public bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value, nameof(IsBusy));
		}

		public string BusyText
		{
			get => _busyText;
			set => SetProperty(ref _busyText, value, nameof(BusyText));
		}

		public bool GroupByYourGroups
		{
			get => _groupByYourGroups;
			set => SetProperty(ref _groupByYourGroups, value, nameof(GroupByYourGroups));
		}

		public bool GroupByTheirFrims
		{
			get => _groupByTheirFirms;
			set => SetProperty(ref _groupByTheirFirms, value, nameof(GroupByTheirFrims));
		}

		public ObservableCollection<ConnectionViewModel> Connections
		{
			get => _connections;
			set => SetProperty(ref _connections, value, nameof(Connections));
		}

		public IButtonConnectionManager ButtonConnectionManager { get; }

		public ConnectionViewModel SelectedConnection
		{
			get => _selectedConnection;
			set => SetProperty(ref _selectedConnection, value, nameof(SelectedConnection));
		}

		public string SearchText
		{
			get => _searchText;
			set => SetProperty(ref _searchText, value, nameof(SearchText));
		}

		public ICommand SearchCommand { get; set; }

		#endregion

		/// <summary>
		/// Empties the loaded collection in place; the view stays attached to it, so the list shows
		/// nothing until the next load.
		/// </summary>
		public void Clear() => Connections.Clear();

		public IApplicationSizeService ApplicationSizeService { get; }
		public ICommand LoadedCommand { get; }

		/// <summary>
		/// Restores the group category as the starting state for the next load. Each setter that
		/// actually changes its flag runs ResetView, which also clears grouping and search.
		/// </summary>
		public override bool OnUnloaded()
		{
			IsGroupConnections = true;
			IsIntercomConnections = false;
			IsHootConnections = false;
			IsTvAudioConnections = false;
			return base.OnUnloaded();
		}

		/// <summary>
		/// Setting IsGroupConnections first can run ResetView before the suppress flag is raised.
		/// After a successful load, ResetView clears _suppressFreshView again before the finally
		/// block does, so the selection made at the end is not suppressed.
		/// </summary>
		public async Task Initialize()
		{
			IsGroupConnections = true;

			Saved = SaveStatus.None;
			IsBusy = true;
			//suppress filter/group while we reload. 
			_suppressFreshView = true;
			_invitationService.Stop();
			// When loading fails or throws, the previous Connections and view stay in place, but
			// IsBusy and _suppressFreshView are still cleared.
			try
			{
				// Only a true result replaces Connections and the view; false leaves the previous
				// list showing.
				if (await ButtonConnectionManager.LoadAsync(false, null))
				{
					// The cast throws if any entry of AllConnections is not a ConnectionViewModel,
					// and the exception passes through the finally block to the caller.
					Connections = new ObservableCollection<ConnectionViewModel>(
						ButtonConnectionManager.AllConnections.Cast<ConnectionViewModel>());
					// A new default view is taken for each new collection, and OnFilter is
					// attached to it so every later refresh asks it which items to show.
					_view = CollectionViewSource.GetDefaultView(Connections);
					_view.Filter += OnFilter;
					// Clears grouping and search and refreshes, so the first display already
					// applies the active category filter.
					ResetView();


					//set first item to be selected
					SelectedConnection = Connections.FirstOrDefault();
				}
			}
			finally
			{
				_suppressFreshView = false;
				IsBusy = false;
			}
		}

		/// <summary>
		/// Matches C9RefNum with an ordinal, case-sensitive comparison and updates only the first
		/// match. Before the first load Connections is null and the event is ignored.
		/// </summary>
		private void OnButtonLabelChanged(ButtonLabelChangeInfo buttonLabelChangeInfo)
		{
			var connection = Connections?.FirstOrDefault(x =>
				string.Equals(x.C9RefNum, buttonLabelChangeInfo.C9RefNum));
			if (connection is not null) connection.ButtonLabel = buttonLabelChangeInfo.NewLabel;
		}

		/// <summary>
		/// The search rule is derived from SearchText on every call, so once per item on each
		/// refresh. Flags are checked in the order group, intercom, TV audio, hoot. The group and
		/// intercom branches decide on their own, while TV audio and hoot only exclude other call
		/// types and then use the shared search at the end. With no flag set, every call type
		/// reaches that shared search.
		/// </summary>
		private bool OnFilter(object connection)
		{
			var filterRule = _searchHelper.ApplyFilterRules(SearchText);
			if (connection is not ConnectionViewModel conn)
				return false;
			if (IsGroupConnections)
			{
				// The group category hides intercom, hoot and TV audio connections, and hides
				// every item while _suppressFreshView is set.
				if (CallButtonTypes.GetCallType(conn.C9RefNum) == CallType.Intercom ||
				    CallButtonTypes.GetCallType(conn.C9RefNum) == CallType.Hoot ||
				    CallButtonTypes.GetCallType(conn.C9RefNum) == CallType.TvAudio || _suppressFreshView)
				{
					return false;
				}
				// A search shorter than the minimum is ignored: with a minimum of 3, typing "ab"
				// still shows every connection of the category.
				if (filterRule.Length < _searchHelper.MinimumCharactersForSearch)
				{
					return true;
				}
				if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(conn.ButtonLabel, filterRule,
					    CompareOptions.IgnoreCase) >= 0)
				{
					return true;
				}
				if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(conn.FeFirmName, filterRule,
					    CompareOptions.IgnoreCase) >= 0)
				{
					return true;
				}
				// Null group names are searched as empty strings, so they simply fail to match.
				if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(conn.FeGroupName ?? "", filterRule,
					    CompareOptions.IgnoreCase) >= 0)
				{
					return true;
				}
				if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(conn.GroupName ?? "", filterRule,
					    CompareOptions.IgnoreCase) >= 0)
				{
					return true;
				}
				if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(conn.C9RefNum, filterRule,
					    CompareOptions.IgnoreCase) >= 0)
				{
					return true;
				}
				// The last try is an ordinal, case-sensitive substring test on the reference
				// number.
				return conn.C9RefNum.Contains(filterRule);
			}

			if (IsIntercomConnections)
			{
				if (CallButtonTypes.GetCallType(conn.C9RefNum) != CallType.Intercom)
				{
					return false;
				}
				if (filterRule.Length < _searchHelper.MinimumCharactersForSearch)
				{
					return true;
				}
				// Null when the intercom item is not an IntercomConnectionViewModel; such items
				// are then searched only by label and reference number.
				var intercomConnection = conn as IntercomConnectionViewModel;
				if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(conn.ButtonLabel, filterRule,
					    CompareOptions.IgnoreCase) >= 0)
				{
					return true;
				}
				if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(conn.C9RefNum, filterRule,
					    CompareOptions.IgnoreCase) >= 0)
				{
					return true;
				}
				// OnSelectedConnectionChanged fills IntercomUsers from the fetched buttons, so
				// users' names can match once a connection has been selected.
				if (intercomConnection != null && !string.IsNullOrEmpty(intercomConnection.IntercomUsers) &&
				    CultureInfo.InvariantCulture.CompareInfo.IndexOf(intercomConnection.IntercomUsers, filterRule,
					    CompareOptions.IgnoreCase) >= 0)
				{
					return true;
				}
				// A missing IntercomUsers does not stop this check, so it still runs for every
				// intercom connection view model.
				if (intercomConnection != null && !string.IsNullOrEmpty(intercomConnection.IntercomGroups) &&
				    CultureInfo.InvariantCulture.CompareInfo.IndexOf(intercomConnection.IntercomGroups, filterRule,
					    CompareOptions.IgnoreCase) >= 0)
				{
					return true;
				}
				return conn.C9RefNum.Contains(filterRule);
			}

			// If both TV audio and hoot were set, no connection could pass both checks.
			if (IsTvAudioConnections)
			{
				if (CallButtonTypes.GetCallType(conn.C9RefNum) != CallType.TvAudio)
				{
					return false;
				}
			}

			if (IsHootConnections)
			{
				if (CallButtonTypes.GetCallType(conn.C9RefNum) != CallType.Hoot)
				{
					return false;
				}
			}

			// Shared search for TV audio, hoot and no-category views: label first, then reference
			// number.
			if (filterRule.Length < _searchHelper.MinimumCharactersForSearch)
			{
				return true;
			}

			if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(conn.ButtonLabel, filterRule,
				    CompareOptions.IgnoreCase) >= 0)
			{
				return true;
			}
			if (CultureInfo.InvariantCulture.CompareInfo.IndexOf(conn.C9RefNum, filterRule,
				    CompareOptions.IgnoreCase) >= 0)
			{
				return true;
			}
			return conn.C9RefNum.Contains(filterRule);
		}

		/// <summary>
		/// Update View to respect new Granulate Settings
		/// </summary>
		[SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalseAccordingToNullableAPIContract")]
		//resharper bug
		private void OnGroupingChanged()
		{
			// _view is null until the first successful load; this handler returns until then, and
			// also while the suppress flag is set.
			if (_suppressFreshView || _view is null) return;
			// With both toggles on, GroupName gives the outer groups and FeFirmName the nested
			// ones, because the descriptions are added in that order.
			_view.GroupDescriptions.Clear();
			if (GroupByYourGroups)
				_view.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
			if (GroupByTheirFrims)
				_view.GroupDescriptions.Add(new PropertyGroupDescription("FeFirmName"));

			_view.Refresh();
		}

		/// <summary>
		/// Refresh reruns OnFilter on every item, which reads the current SearchText. Before the
		/// first load there is no view, and the search does nothing.
		/// </summary>
		private void OnSearch()
		{
			if (_suppressFreshView || _view is null) return;
			_view.Refresh();
		}

		/// <summary>
		/// The selected connection is captured before the await, so the result goes to the
		/// connection selected when the fetch began, even if the selection moves meanwhile. A
		/// failed response leaves its Buttons as they were.
		/// </summary>
		private async Task OnSelectedConnectionChanged()
		{
			if (SelectedConnection is null || _suppressFreshView) return;
			var connection = SelectedConnection;
			var response = await _invitationService.GetButtonInformationAsync(connection.C9RefNum, null);
			if (response.IsSuccessStatusCode)
			{
				var buttons = response.Data.ToList();
				if (connection is IntercomConnectionViewModel intercomConnection)
				{
					// Names are joined as first and last name with commas, so two buttons give "A
					// B,C D".
					intercomConnection.IntercomUsers =
						string.Join(",", buttons.Select(x => x.FirstName + " " + x.LastName));
				}

				Tuple<ConnectionViewModel, IEnumerable<BtnInfo>> arg = new(connection, buttons);
				// Buttons is cleared and refilled in place, so anything holding that list keeps
				// the same instance.
				arg.Item1.Buttons.Clear();
				arg.Item1.Buttons.AddRange(arg.Item2);
			}
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, this is true when there are no buttons, or
		/// when there is exactly one and its Username equals the current user's. For example, one
		/// own button gives true and two buttons give false. A SIP intercom selection gives false
		/// first, and that test reads SelectedConnection, not the tuple's connection.
		/// </summary>
		private bool CanDeleteConnection(Tuple<ConnectionViewModel, IEnumerable<BtnInfo>> tuple)
		{
			if (SelectedConnection is IntercomConnectionViewModel {IsSip: true})
			{
				return false;
			}
			return tuple.Item1.Buttons.Any(x => x.Username.Equals(_userInfoCacheService.Value.UserName)) &&
			       tuple.Item1.Buttons.Count == 1 || tuple.Item1.Buttons.Count == 0;
		}

		#region Strings

		/// <summary>
		/// Constant text; ResetView still raises a change notification for it.
		/// </summary>
		public string SearchBoxWatermark => "Search Connections";

		/// <summary>
		/// Each category setter returns early on an unchanged value, so ResetView runs only on a
		/// real change. Setting one flag does not clear the others.
		/// </summary>
		public bool IsGroupConnections
		{
			get => _isGroupConnections;
			set
			{
				if (value == _isGroupConnections) return;
				SetProperty(ref _isGroupConnections, value, nameof(IsGroupConnections));
				ResetView();
			}
		}

		public bool IsHootConnections
		{
			get => _isHootConnections;
			set
			{
				if (value == _isHootConnections) return;
				SetProperty(ref _isHootConnections, value, nameof(IsHootConnections));
				ResetView();
			}
		}
		
		public bool IsTvAudioConnections
		{
			get => _isTVAudioConnections;
			set
			{
				if (value == _isTVAudioConnections) return;
				SetProperty(ref _isTVAudioConnections, value, nameof(IsTvAudioConnections));
				ResetView();
			}
		}

		/// <summary>
		/// Reset to None at the start of every Initialize.
		/// </summary>
		public SaveStatus Saved
		{
			get => _saved;
			set => SetProperty(ref _saved, value, nameof(Saved));
		}

		public bool IsIntercomConnections
		{
			get => _isIntercomConnections;
			set
			{
				if (value == _isIntercomConnections) return;
				SetProperty(ref _isIntercomConnections, value, nameof(IsIntercomConnections));
				ResetView();
			}
		}

		
		private string _searchText = string.Empty;

		/// <summary>
		/// Raising the suppress flag makes the grouping listeners return early while both toggles
		/// are cleared, so one Refresh at the end applies the cleared grouping, the empty search
		/// and the current category. The selection is cleared through the field, so no change
		/// notification is raised and no button fetch starts.
		/// </summary>
		private void ResetView()
		{
			//reset the enable toggles then select first item
			_suppressFreshView = true;
			GroupByTheirFrims = false;
			GroupByYourGroups = false;
			_view?.GroupDescriptions.Clear();
			SearchText = string.Empty;
			_selectedConnection = null;
			_suppressFreshView = false;
			_view?.Refresh();
			RaisePropertyChanged(nameof(SearchBoxWatermark));
		}

		#endregion
	}
}
