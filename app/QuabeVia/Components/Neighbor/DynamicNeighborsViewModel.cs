/*
 * Backs the dynamic neighbor settings page, where users enable, disable, add and delete neighbors
 * held by the injected IDynamicNeighborService and then submit the changes. Unsaved-change
 * tracking rests on the service's SerializedData, a JSON snapshot of the neighbor list ordered by
 * UserName. RefreshCanSubmit serializes the current list the same way and sets CanSubmit when the
 * two strings differ. OnLoaded, LoadWithoutFresh, OnNeighborUpdated and a successful submit each
 * replace the snapshot, while a failed submit rebuilds the list from it. Submit diffs the snapshot
 * against the current list into four lists for UpdateNeighborsSettings, and OnUnloaded asks before
 * leaving with unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Neighbor;
using DrameNix.Common.Services;
using QuabeVia.Search;
using Newtonsoft.Json;
using Prism.Commands;
using DrameNix.Common.Extensions;

namespace QuabeVia.Components.Neighbor
{
    public class DynamicNeighborsViewModel : SelectableViewModelBase, IDynamicNeighborsViewModel
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly INotificationService _notificationService;
        private readonly IDialogService _dialogService;
        private readonly ISearchHelper _searchHelper;
        private readonly IRestCallService _restCallService;
        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private string _serializedData;
        private bool _anyNeighborSettingOn;
        private bool _canSubmit;
        private bool _visible;
        private ObservableCollection<DynamicNeighborUser> _selectedNeighbors;
        private ObservableCollection<DynamicNeighborUser> _filteredList;
        /// <summary>
        /// Written directly by OnLoaded so that the property setter's logging and saving are
        /// skipped.
        /// </summary>
        private bool _allowChangeNeighborSettingPrompt;

        public DynamicNeighborsViewModel(
            ISoftLoginService softLoginService,
            IDynamicNeighborService dynamicNeighborService,
            IDispatcherProvider dispatcherProvider,
            INotificationService notificationService,
            IDialogService dialogService,
            ISearchHelper searchHelper,
            IRestCallService restCallService,
            ILogService logService,
            IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            SoftLoginService = softLoginService;
            _dispatcherProvider = dispatcherProvider;
            _notificationService = notificationService;
            _dialogService = dialogService;
            _searchHelper = searchHelper;
            _restCallService = restCallService;
            _logService = logService;
            _applicationSettingsCacheService = applicationSettingsCacheService;

            DynamicNeighborService = dynamicNeighborService;
            // Users picked in the add-neighbor list; AddNeighborCommand hands them to the service
            // and then empties this collection.
            SelectedNeighbors = new ObservableCollection<DynamicNeighborUser>();
            // Applies the master switch to every neighbor, so switching it off disables all of
            // them, then rechecks for unsaved changes.
            ToggleAnyNeighborSettingCommand = new DelegateCommand(() =>
            {
                foreach (var dynamicNeighbor in DynamicNeighborService.DynamicNeighbors)
                    dynamicNeighbor.IsEnabled = DynamicNeighborService.AnyNeighborSettingOn;
                RefreshCanSubmit();
            });

            // The reverse of the master toggle: the master switch is on exactly when at least one
            // neighbor is enabled.
            ToggleNeighborCommand = new DelegateCommand(() =>
            {
                DynamicNeighborService.AnyNeighborSettingOn = DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
                RefreshCanSubmit();
            });

            // Can run whenever SelectedNeighbors is not null, even when it is empty; after adding,
            // the master switch is recomputed from the enabled flags.
            AddNeighborCommand = new DelegateCommand(() =>
            {
                DynamicNeighborService.AddDynamicNeighbors(SelectedNeighbors);
                DynamicNeighborService.AnyNeighborSettingOn = DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
                SelectedNeighbors.Clear();
                RefreshCanSubmit();
            }, () => SelectedNeighbors != null);
            // The removal shows up on submit as a snapshot entry that is missing from the current
            // list.
            DeleteNeighborCommand = new DelegateCommand<DynamicNeighbor>((dn) =>
            {
                DynamicNeighborService.RemoveDynamicNeighbor(dn);
                RefreshCanSubmit();
            });
            SubmitCommand = new DelegateCommand(async () =>
            {
                _logService.Info($"User clicked save to update dynamic neighbor settings.");
                DynamicNeighborService.Loading = true;

                // The snapshot is the baseline for the diff; entries are matched by UserName with
                // an exact, case-sensitive ordinal comparison.
                var oldList = JsonConvert.DeserializeObject<IList<DynamicNeighbor>>(DynamicNeighborService.SerializedData);
                var currentList = DynamicNeighborService.DynamicNeighbors.ToList();

                // Neighbors disabled in the snapshot and enabled now.
                var updateNbrIfRemoved = currentList.Where(c => oldList.Any(o => string.Equals(o.UserName, c.UserName) && !o.IsEnabled && c.IsEnabled))
                    .Select(u => new DynamicNeighborItemWithVersion
                    { nbrUserId = u.Id, version = u.Version }).ToList();

                // Neighbors enabled in the snapshot and disabled now.
                var updateNbrIfKeptAndRemoved = currentList.Where(c => oldList.Any(o => string.Equals(o.UserName, c.UserName) && o.IsEnabled && !c.IsEnabled))
                    .Select(u => new DynamicNeighborItemWithVersion
                    { nbrUserId = u.Id, version = u.Version }).ToList();

                // Current neighbors with no snapshot entry of the same UserName, i.e. added since
                // the snapshot; only their Id is sent.
                var removedNbrs = currentList.Where(c => oldList.All(o => !string.Equals(o.UserName, c.UserName)))
                    .Select(u => new DynamicNeighborItem { nbrUserId = u.Id }).ToList();

                // Snapshot entries missing from the current list, i.e. deleted. Example: snapshot
                // {a enabled, b disabled, c} and current {a disabled, b enabled, d} give
                // updateNbrIfRemoved [b], updateNbrIfKeptAndRemoved [a], removedNbrs [d] and
                // deleteNbrIfRemoved [c].
                var deleteNbrIfRemoved = oldList.Where(c => currentList.All(o => !string.Equals(o.UserName, c.UserName)))
                    .Select(u => new DynamicNeighborItemWithVersion
                    { nbrUserId = u.Id, version = u.Version }).ToList();

                // A null result or a non-success status takes the failure branch below.
                var returnStatus = await DynamicNeighborService.UpdateNeighborsSettings(removedNbrs, deleteNbrIfRemoved,
                    updateNbrIfRemoved, updateNbrIfKeptAndRemoved);
                if (returnStatus != null && returnStatus.IsSuccessStatusCode)
                {
                    notificationService.Publish("Neighbors were updated successfully!", NotificationLevel.Info);
                    // On success, StatusMsg carries the full neighbor list as JSON inside a
                    // StatusResponse, and that list replaces the local one.
                    var neighbors = JsonConvert
                        .DeserializeObject<StatusResponse<DynamicNeighbor>>(returnStatus.StatusMsg).Data;
                    if (neighbors != null)
                    {
                        // The displayed list is sorted by FullName ignoring case, but the new
                        // snapshot is sorted by UserName so it matches RefreshCanSubmit's
                        // serialization and CanSubmit comes out false.
                        var list = neighbors.OrderBy((e) => e.FullName, StringComparer.InvariantCultureIgnoreCase).ToList();
                        DynamicNeighborService.DynamicNeighbors =
                            new ObservableCollection<DynamicNeighbor>(list);
                        DynamicNeighborService.SerializedData =
                            JsonConvert.SerializeObject(DynamicNeighborService.DynamicNeighbors.OrderBy((n) => n.UserName));
                       DynamicNeighborService.RefreshNeighborsIntoMedia(dynamicNeighborService.DynamicNeighbors, false);
                        DynamicNeighborService.UpdateSelectable(SelectedNeighbors);
                        // IsNeighborEnabled and the master switch both follow whether any returned
                        // neighbor is enabled.
                        DynamicNeighborService.IsNeighborEnabled = DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
                        DynamicNeighborService.AnyNeighborSettingOn = DynamicNeighborService.IsNeighborEnabled;
                        RefreshCanSubmit();
                    }
                    else
                    {
                        _logService.Error("Backend returned null neighbor list when 200OK");
                        notificationService.Publish("Invalid response received, please contact system admin", NotificationLevel.Error);
                    }

                    DynamicNeighborService.Loading = false;
                }
                else
                {
                    if (returnStatus != null)
                    {
                        _logService.Error(
                            $"Failed to update neighbor result:{returnStatus.Status}, status message={returnStatus.StatusMsg}");
                        // A 417 status whose message contains "Partial success" gets its own
                        // notice; every other failure gets the generic one.
                        if (returnStatus.Status == 417 && !string.IsNullOrEmpty(returnStatus.StatusMsg) && returnStatus.StatusMsg.Contains("Partial success"))
                        {
                            _notificationService.Publish("Neighbor update partially succeeded, please contact your system admin", NotificationLevel.Error);
                        }
                        else
                        {
                            _notificationService.Publish("Failed to update neighbor settings, please contact your system admin", NotificationLevel.Error);
                        }
                    }
                    else
                    {
                        _logService.Error($"Null status response when updating dynamic neighbors.");
                        _notificationService.Publish("Failed to update neighbor settings, please contact your system admin", NotificationLevel.Error);
                    }
                    DynamicNeighborService.Loading = false;
                    // The edits are discarded by rebuilding the list from the snapshot, and then
                    // OnLoaded reloads from the service. OnLoaded's work is queued on the
                    // dispatcher, so CanSubmit is cleared before that work runs.
                    DynamicNeighborService.DynamicNeighbors =
                        JsonConvert.DeserializeObject<ObservableCollection<DynamicNeighbor>>(DynamicNeighborService
                            .SerializedData);
                    OnLoaded();
                    CanSubmit = false;
                }
            });
            SearchCommand = new DelegateCommand<string>(Search);
            SelectItemCommand = new DelegateCommand<DynamicNeighborUser>(
                (neighborUser) =>
                {
                    SelectItem(neighborUser);
                }, (neighborUser) => neighborUser.IsSelectable);
            RemoveItemCommand = new DelegateCommand<DynamicNeighborUser>(RemoveItem);
            dynamicNeighborService.OnNeighborUpdated += OnNeighborUpdated;
        }

        /// <summary>
        /// Handler for the service's OnNeighborUpdated event: the updated list becomes the new
        /// baseline, so these changes don't count as unsaved.
        /// </summary>
        private void OnNeighborUpdated()
        {
            DynamicNeighborService.SerializedData = JsonConvert.SerializeObject(DynamicNeighborService.DynamicNeighbors.OrderBy((n) => n.UserName));
            DynamicNeighborService.AnyNeighborSettingOn = DynamicNeighborService.DynamicNeighbors.Any((n) => n.IsEnabled);
            DynamicNeighborService.IsNeighborEnabled = DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
            RefreshCanSubmit();
        }

        /// <summary>
        /// After dropping the pick, the remaining picks go to UpdateSelectable and CanSubmit is
        /// rechecked.
        /// </summary>
        private void RemoveItem(DynamicNeighborUser neighborUser)
        {
            SelectedNeighbors.Remove(neighborUser);
            DynamicNeighborService.UpdateSelectable(SelectedNeighbors);
            RefreshCanSubmit();
        }

        /// <summary>
        /// Passes the current picks to UpdateSelectable and rechecks CanSubmit; the command only
        /// runs for users whose IsSelectable is true.
        /// </summary>
        private void SelectItem(DynamicNeighborUser neighborUser)
        {
            DynamicNeighborService.UpdateSelectable(SelectedNeighbors);
            RefreshCanSubmit();
        }

        /// <summary>
        /// Null or empty text clears the results instead of listing everyone. Otherwise the text
        /// goes through the search helper's filter rules before the service search, and a new
        /// collection is assigned each time.
        /// </summary>
        private void Search(string searchText)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                var filterText = _searchHelper.ApplyFilterRules(searchText);

                var filteredList = DynamicNeighborService.Search(filterText);
                FilteredList = new ObservableCollection<DynamicNeighborUser>();
                FilteredList.AddRange(filteredList);
            }
            else
            {
                FilteredList = new ObservableCollection<DynamicNeighborUser>();
            }
        }

        public ObservableCollection<DynamicNeighborUser> FilteredList
        {
            get
            {
                return _filteredList;
            }
            private set
            {
                SetProperty(ref _filteredList, value);
            }
        }

        public bool CanSubmit
        {
            get =>
                _canSubmit;
            set => SetProperty(ref _canSubmit, value);
        }

        /// <summary>
        /// Stored inverted as SuppressChangeNeighborSetting; only an actual change logs a KPI and
        /// saves, and SaveAsync is not awaited.
        /// </summary>
        public bool AllowChangeNeighborSettingPrompt
        {
            get => _allowChangeNeighborSettingPrompt;
            set
            {
                if (SetProperty(ref _allowChangeNeighborSettingPrompt, value))
                {
                    _logService.Kpi($"User {(value ? "enables" : "disables")} Show Neighbors Settings at Login");
                    _applicationSettingsCacheService.SuppressChangeNeighborSetting = !value;
                    _applicationSettingsCacheService.SaveAsync();
                }
            }
        }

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

        public override bool Visible
        {
            get => _visible;
            set
            {
                SetProperty(ref _visible, value);
            }
        }

        public ISoftLoginService SoftLoginService { get; }

        /// <summary>
        /// Takes a new snapshot of the current list without reloading from the service, so later
        /// edits are measured against it; CanSubmit itself is not recomputed here.
        /// </summary>
        public void LoadWithoutFresh()
        {
            var currentData = JsonConvert.SerializeObject(DynamicNeighborService.DynamicNeighbors.OrderBy(n => n.UserName));
            DynamicNeighborService.SerializedData = currentData;
            DynamicNeighborService.AnyNeighborSettingOn = DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
        }

        /// <summary>
        /// Loading runs later on the dispatcher. The list is serialized before and after the
        /// service's OnLoad, and only when the two differ is the user told and the media refreshed;
        /// either way, the post-load serialization becomes the snapshot.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // Set through the field so the setter neither logs nor saves; the change is
                // announced at the end with RaisePropertyChanged.
                this._allowChangeNeighborSettingPrompt = !_applicationSettingsCacheService.SuppressChangeNeighborSetting;
                var currentData =
                    JsonConvert.SerializeObject(DynamicNeighborService.DynamicNeighbors.OrderBy(n => n.UserName));
                await DynamicNeighborService.OnLoad();
                var newData =
                    JsonConvert.SerializeObject(DynamicNeighborService.DynamicNeighbors.OrderBy(n => n.UserName));
                if (currentData != newData)
                {
                    _notificationService.Publish("Neighbors have been refreshed with latest data",
                        NotificationLevel.Info);
                    DynamicNeighborService.RefreshNeighborsIntoMedia(DynamicNeighborService.DynamicNeighbors, false);
                }

                DynamicNeighborService.SerializedData = newData;
                DynamicNeighborService.AnyNeighborSettingOn =
                    DynamicNeighborService.DynamicNeighbors.Any(n => n.IsEnabled);
                RaisePropertyChanged(nameof(AllowChangeNeighborSettingPrompt));
            }));
        }

        /// <summary>
        /// Returning false keeps the page open. With unsaved changes the user must confirm: OK
        /// (true) clears CanSubmit and leaves, while Cancel or a closed dialog (false or null)
        /// stays.
        /// </summary>
        public override bool OnUnloaded()
        {
            base.OnUnloaded();
            if (CanSubmit)
            {
                const string unsavedChangesWarning =
                    "You have unsaved changes! Are you sure you want to leave this page?";
                var result = _dialogService.ShowDialog("Unsaved Changes", unsavedChangesWarning,
                    DialogType.OkCancel);
                if (result != null && result.Value)
                {
                    CanSubmit = false;
                    return true;
                }

                return false;
            }

            // Picks are cleared only when leaving without unsaved changes.
            SelectedNeighbors.Clear();
            return true;
        }

        /// <summary>
        /// Example: with neighbor a enabled in the snapshot, disabling a changes the JSON and sets
        /// CanSubmit, and enabling it again restores the same string and clears it. Both sides must
        /// be ordered by UserName, or a reordered list would look changed.
        /// </summary>
        private void RefreshCanSubmit()
        {
            var currentData =
                JsonConvert.SerializeObject(DynamicNeighborService.DynamicNeighbors.OrderBy(n => n.UserName));

            CanSubmit = DynamicNeighborService.SerializedData != currentData;
        }
    }
}
