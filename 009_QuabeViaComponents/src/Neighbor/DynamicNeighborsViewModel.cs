/*
 * View model for a screen that edits the list of dynamic neighbors: enabling, disabling, adding,
 * deleting and searching for users, then saving. It keeps a JSON snapshot of the list, sorted by
 * UserName, as the last saved baseline. After each edit RefreshCanSubmit reserializes the current
 * list and enables saving only when the result differs from that snapshot. On save, the command
 * compares the snapshot with the current list by UserName, builds four change lists and sends them
 * through the service. On success the service response becomes the new list and baseline; on
 * failure the list is restored from the snapshot and reloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Neighbor;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using QuabeVia.Search;
using Newtonsoft.Json;
using Prism.Commands;
using C9Logging.Contracts;

namespace QuabeVia.Components.Neighbor
{
    public class DynamicNeighborsViewModel : SelectableViewModelBase, IDynamicNeighborsViewModel, ISelectableViewModel
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly INotificationService _notificationService;
        private readonly IDialogService _dialogService;
        private readonly ISearchHelper _searchHelper;
        private readonly IRestCallService _restCallService;
        
        private readonly ILogService _logService;
        /// <summary>
        /// Sorted JSON baseline of DynamicNeighbors. OnLoaded, OnNeighborUpdated and a successful
        /// save set it, and RefreshCanSubmit and the save command read it.
        /// </summary>
        private string _serializedData;

        public DynamicNeighborsViewModel(ISoftLoginService softLoginService,
            IDynamicNeighborService dynamicNeighborService, IDispatcherProvider dispatcherProvider,
            INotificationService notificationService, IDialogService dialogService, ISearchHelper searchHelper, 
            IRestCallService restCallService, ILogService logService)
        {
            SoftLoginService = softLoginService;
            _dispatcherProvider = dispatcherProvider;
            _notificationService = notificationService;
            _dialogService = dialogService;
            _searchHelper = searchHelper;
            _restCallService = restCallService;
            _logService = logService;

            DynamicNeighborService = dynamicNeighborService;
            SelectedNeighbors = new ObservableCollection<DynamicNeighborUser>();

            // Master switch: copies the current AnyNeighborSettingOn value into every neighbor's
            // IsEnabled, then checks whether the list now differs from the snapshot.
            ToggleAnyNeighborSettingCommand = new DelegateCommand(() =>
            {
                foreach (var n in DynamicNeighborService.DynamicNeighbors) n.IsEnabled = AnyNeighborSettingOn;
                RefreshCanSubmit();
            });

            // Derives the master switch from the individual toggles; for example, disabling the
            // last enabled neighbor turns AnyNeighborSettingOn off.
            ToggleNeighborCommand = new DelegateCommand(() =>
            {
                AnyNeighborSettingOn = DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
                RefreshCanSubmit();
            });

            // The can-execute predicate only tests that SelectedNeighbors is non-null, so an empty
            // selection still runs; the selection is cleared after the users are handed to the
            // service.
            AddNeighborCommand = new DelegateCommand(() =>
            {
                DynamicNeighborService.AddDynamicNeighbors(SelectedNeighbors);
                AnyNeighborSettingOn = DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
                SelectedNeighbors.Clear();
                RefreshCanSubmit();
            }, () => SelectedNeighbors != null);

            DeleteNeighborCommand = new DelegateCommand<DynamicNeighbor>(dn =>
            {
                DynamicNeighborService.RemoveDynamicNeighbor(dn);
                RefreshCanSubmit();
            });

            // Builds four change lists by comparing the snapshot with the current list by
            // UserName, using an ordinal match. For example, take a snapshot with A enabled, B
            // disabled and D, and a current list with A disabled, B enabled and a new C. That
            // gives added=[B], removed=[A], inserted=[C] and deleted=[D]. Inserted items carry
            // only Id; the other three lists also carry Version.
            SubmitCommand = new DelegateCommand(async () =>
            {
                _logService.Info("User clicked save to update dynamic neighbor settings.");
                // Loading is cleared again at the end of both the success branch and the failure
                // branch.
                DynamicNeighborService.Loading = true;
                var oldList = JsonConvert.DeserializeObject<IList<DynamicNeighbor>>(_serializedData);
                var currentList = DynamicNeighborService.DynamicNeighbors.ToList();
                var added = currentList
                    .Where(c => oldList.Any(o => string.Equals(o.UserName, c.UserName) && o.IsEnabled == false && c.IsEnabled))
                    .Select(u => new DynamicNeighborItemWithVersion { nbrUserId = u.Id, version = u.Version }).ToList();
                var removed = currentList
                    .Where(c => oldList.Any(o => string.Equals(o.UserName, c.UserName) && o.IsEnabled && c.IsEnabled == false))
                    .Select(u => new DynamicNeighborItemWithVersion() { nbrUserId = u.Id, version = u.Version }).ToList();

                var inserted = currentList
                    .Where(c => oldList.All(o => string.Equals(o.UserName, c.UserName) == false))
                    .Select(u => new DynamicNeighborItem { nbrUserId = u.Id }).ToList();

                var deleted = oldList
                    .Where(c => currentList.All(o => string.Equals(o.UserName, c.UserName) == false))
                    .Select(u => new DynamicNeighborItemWithVersion { nbrUserId = u.Id, version = u.Version }).ToList();
                // Argument order matters: inserted, deleted, enabled, disabled.
                var result = await DynamicNeighborService.UpdateNeighborsSettings(inserted, deleted, added, removed);

                if (result != null && result.IsSuccessStatusCode)
                {
                    _notificationService.Publish("Neighbors were updated successfully!", NotificationLevel.Success);
                    // On success, StatusMsg holds a JSON StatusResponse whose Data is the server's
                    // current neighbor list.
                    var newNeighborList = JsonConvert
                        .DeserializeObject<StatusResponse<DynamicNeighbor>>(result.StatusMsg).Data;

                    if (newNeighborList != null)
                    {
                        DynamicNeighborService.DynamicNeighbors =
                            new ObservableCollection<DynamicNeighbor>(newNeighborList);

                        // Rebaselines on the server's list, so the RefreshCanSubmit below finds no
                        // difference and turns CanSubmit off.
                        _serializedData = JsonConvert.SerializeObject(
                            DynamicNeighborService.DynamicNeighbors.OrderBy(n => n.UserName));
                        DynamicNeighborService.RefreshNeighborsIntoMedia(dynamicNeighborService.DynamicNeighbors, false);
                        DynamicNeighborService.UpdateSelectable(SelectedNeighbors);
                        AnyNeighborSettingOn = DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
                        RefreshCanSubmit();
                    }
                    else
                    {
                        _logService.Error("Backend returned null neighbor list when 200OK");
                        _notificationService.Publish("Invalid response received, please contact system admin", NotificationLevel.Error);
                    }
                    
                    DynamicNeighborService.Loading = false;
                }
                else
                {
                    if (result != null)
                    {
                        _logService.Error(
                            $"Failed to update neighbor result:{result.Status}, status message={result.StatusMsg}");
                        // Status 417 with "Partial success" in its message gets its own notice;
                        // every other failure status gets the generic one.
                        if (result.Status == 417 && result.StatusMsg != null && result.StatusMsg.Contains("Partial success"))
                        {
                            _notificationService.Publish(
                                "Neighbor update partially succeeded, please contact your system admin",
                                NotificationLevel.Error);
                        }
                        else
                        {
                            _notificationService.Publish(
                                "Failed to update neighbor settings, please contact your system admin",
                                NotificationLevel.Error);
                        }
                    }
                    else
                    {
                        _logService.Error("Null status response when updating dynamic neighbors.");
                        _notificationService.Publish(
                            "Failed to update neighbor settings, please contact your system admin",
                            NotificationLevel.Error);
                    }

                    DynamicNeighborService.Loading = false;
                    // Throws away local edits by restoring the list from the snapshot, then
                    // OnLoaded queues a fresh fetch from the service on the dispatcher. CanSubmit
                    // is forced off straight away rather than recomputed.
                    DynamicNeighborService.DynamicNeighbors =
                        JsonConvert.DeserializeObject<ObservableCollection<DynamicNeighbor>>(_serializedData);
                    OnLoaded();
                    CanSubmit = false;
                }
            });

            SearchCommand = new DelegateCommand<string>(Search);

            SelectItemCommand = new DelegateCommand<DynamicNeighborUser>(o => { SelectItem(o); },
                o => o.IsSelectable);

            RemoveItemCommand = new DelegateCommand<DynamicNeighborUser>(RemoveItem);

            // Lets changes made through the service elsewhere rebaseline this view model.
            dynamicNeighborService.OnNeighborUpdated += OnNeighborUpdated;
        }

        /// <summary>
        /// Adopts the service's current list as the new baseline, so the RefreshCanSubmit that
        /// follows compares identical JSON and sets CanSubmit to false.
        /// </summary>
        private void OnNeighborUpdated()
        {
            _serializedData = JsonConvert.SerializeObject(
                    DynamicNeighborService.DynamicNeighbors.OrderBy(n => n.UserName));
            AnyNeighborSettingOn = DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
            RefreshCanSubmit();
        }

        private void RemoveItem(DynamicNeighborUser neighborUser)
        {
            SelectedNeighbors.Remove(neighborUser);
            DynamicNeighborService.UpdateSelectable(SelectedNeighbors);
            RefreshCanSubmit();
        }

        /// <summary>
        /// The argument is not used; selectability is recomputed from SelectedNeighbors as it
        /// stands. The command only runs when the user's IsSelectable is true.
        /// </summary>
        private void SelectItem(DynamicNeighborUser neighborUser)
        {
            DynamicNeighborService.UpdateSelectable(SelectedNeighbors);
            RefreshCanSubmit();
        }

        /// <summary>
        /// Null or empty text yields an empty result list rather than every user. Other text first
        /// passes through the search helper's filter rules. FilteredList is replaced rather than
        /// mutated, so bindings are notified through the property setter.
        /// </summary>
        private void Search(string searchText)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                var processedString = _searchHelper.ApplyFilterRules(searchText);
                
                var updatedUsers = DynamicNeighborService.Search(processedString);
                FilteredList = new ObservableCollection<DynamicNeighborUser>();
                FilteredList.AddRange(updatedUsers);
            }
            else
            {
                FilteredList = new ObservableCollection<DynamicNeighborUser>();
            }
        }

        /// <summary>
        /// Null until the first Search call.
        /// </summary>
        public ObservableCollection<DynamicNeighborUser> FilteredList
        {
            get => _filteredList;
            private set => SetProperty(ref _filteredList, value);
        }

        public bool AnyNeighborSettingOn
        {
            get => _anyNeighborSettingOn;
            set => SetProperty(ref _anyNeighborSettingOn, value);
        }

        /// <summary>
        /// True when the current list serializes differently from the snapshot. Gates both saving
        /// and the unsaved-changes prompt in OnUnloaded.
        /// </summary>
        public bool CanSubmit
        {
            get => _canSubmit;
            set => SetProperty(ref _canSubmit, value);
        }

        private bool _anyNeighborSettingOn;
        private bool _canSubmit;
        private ObservableCollection<DynamicNeighborUser> _selectedNeighbors;
        private ObservableCollection<DynamicNeighborUser> _filteredList;

        public ICommand SubmitCommand { get; set; }
        public ICommand SearchCommand { get; set; }
        public ICommand SelectItemCommand { get; set; }
        public ICommand RemoveItemCommand { get; set; }

        public ICommand ToggleAnyNeighborSettingCommand { get; set; }
        public ICommand ToggleNeighborCommand { get; set; }
        public ICommand DeleteNeighborCommand { get; set; }
        public ICommand AddNeighborCommand { get; set; }

        public IDynamicNeighborService DynamicNeighborService { get; set; }

        public ObservableCollection<DynamicNeighborUser> SelectedNeighbors
        {
            get => _selectedNeighbors;
            set => SetProperty(ref _selectedNeighbors, value);
        }

        public ISoftLoginService SoftLoginService { get; }

        /// <summary>
        /// Queued with BeginInvoke, so the work runs after this method returns. It serializes the
        /// sorted list before and after the service reload. Only if the two differ does it notify
        /// the user and push the list to media. The reloaded data always becomes the new baseline,
        /// but CanSubmit is not recomputed here.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
            {
                var currentData = JsonConvert.SerializeObject(DynamicNeighborService.DynamicNeighbors.OrderBy(n => n.UserName));
                await DynamicNeighborService.OnLoad();
                var newData = JsonConvert.SerializeObject(DynamicNeighborService.DynamicNeighbors.OrderBy(n => n.UserName));
                if (currentData != newData)
                {
                    _notificationService.Publish("Neighbors have been refreshed with latest data");
                    DynamicNeighborService.RefreshNeighborsIntoMedia(DynamicNeighborService.DynamicNeighbors, false);
                }

                _serializedData = newData;
                AnyNeighborSettingOn = DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
            }));
        }

        /// <summary>
        /// Returns whether leaving is allowed. With unsaved changes it asks a Yes/No question: Yes
        /// clears CanSubmit and allows leaving, while No or a null dialog result blocks it.
        /// SelectedNeighbors is cleared only on the path with no unsaved changes.
        /// </summary>
        public override bool OnUnloaded()
        {
            base.OnUnloaded();
            if (CanSubmit)
            {
                var message = "You have unsaved changes! Are you sure you want to leave this page?";
                var result = _dialogService.ShowDialog("Unsaved Changes", message, DialogType.YesNo);

                if (result != null && result.Value)
                {
                    CanSubmit = false;
                    return true;
                }

                return false;
            }

            SelectedNeighbors.Clear();
            return true;
        }

        /// <summary>
        /// Sorting by UserName makes the comparison independent of order, so the same neighbors in
        /// a different order compare equal. Toggling one IsEnabled changes the JSON and sets
        /// CanSubmit; toggling it back clears it again.
        /// </summary>
        private void RefreshCanSubmit()
        {
            var data = JsonConvert.SerializeObject(DynamicNeighborService.DynamicNeighbors.OrderBy(n => n.UserName));

            CanSubmit = _serializedData != data;
        }
    }
}
