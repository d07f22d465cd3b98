/*
 * Keeps the account's neighbor list and a list of candidate users, loads neighbors from the
 * backend with a REST GET, and posts changes as a JSON body. Real-time updates run on the UI
 * dispatcher and fetch the list again. The new list is applied only when it differs from the
 * current one. It is then pushed to the gateway as a map from user name to id, holding only
 * enabled neighbors. Setters raise change notifications through Prism's BindableBase so bound
 * views refresh. The Loading flag stops real-time fetches from overlapping. IsCachedMode, set by
 * the Initialize methods, makes OnLoad skip the fetch and makes RefreshNeighborsIntoMedia skip the
 * gateway unless forced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Common.Neighbor;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace QuabeVia.Components.Neighbor;

public class DynamicNeighborService: BindableBase, IDynamicNeighborService
{
    private readonly INotificationService _notificationService;
    private readonly IGatewayService _gatewayService;
    private readonly IRestCallService _restCallService;
    private readonly IUserInfoCacheService _userInfoCache;
    private readonly IDispatcherProvider _dispatcherProvider;
    private readonly ILogService _logService;
    /// <summary>
    /// Upper bound on how many matches Search returns.
    /// </summary>
    private const int MAX_SEARCH_RESULTS = 20;
    private IEnumerable<DynamicNeighbor> _dynamicNeighbors;
    private IEnumerable<DynamicNeighborUser> _dynamicNeighborUsers;
    public event Action OnNeighborUpdated;
    public bool IsCachedMode { get; set; }

    private bool _loading;
    private bool _anyNeighborSettingOn;
    private bool _isNeighborEnabled;

    public DynamicNeighborService(INotificationService notificationService,
                                IDispatcherProvider dispatcherProvider,
                                IRestCallService restCallService,
                                IGatewayService gatewayService,
                                IUserInfoCacheService userInfoCache,
                                ILogService logService)
    {
        _notificationService = notificationService;
        _dispatcherProvider = dispatcherProvider;
        _restCallService = restCallService;
        _gatewayService = gatewayService;
        _userInfoCache = userInfoCache;
        _logService = logService;
        DynamicNeighborUsers = new List<DynamicNeighborUser>();
        // An ObservableCollection is used so that the IList casts in RemoveDynamicNeighbor and
        // AddDynamicNeighbors can change it in place.
        DynamicNeighbors = new ObservableCollection<DynamicNeighbor>();
        // The collection was just created empty, so this starts as false.
        _anyNeighborSettingOn = DynamicNeighbors.Any(n => n.IsEnabled);
        UpdateSelectable();
    }

    /// <summary>
    /// This is a substring test, so "an" matches "Dana"; the invariant culture keeps the result
    /// independent of the machine's locale.
    /// </summary>
    private static bool MatchSearch(string searchPhrase, string text)
    {
        // Both the text and the search phrase are lower-cased, so matching ignores case.
        return text.ToLowerInvariant().Contains(searchPhrase.ToLowerInvariant());
    }

    /// <summary>
    /// True while a fetch is running; OnReceiveRealTimeUpdate does nothing while it is set.
    /// </summary>
    public bool Loading
    {
        get => _loading;
        set => SetProperty(ref _loading, value);
    }

    public void InitializeNeighbors(IEnumerable<DynamicNeighbor> currentNeighbors, bool isCachedMode)
    {
        IsCachedMode = isCachedMode;
        // Copies the given neighbors, treating null as empty; selectability is not recomputed
        // here.
        DynamicNeighbors = new ObservableCollection<DynamicNeighbor>(currentNeighbors ?? Enumerable.Empty<DynamicNeighbor>());
    }

    public void InitializeNeighborUsers(IEnumerable<DynamicNeighborUser> currentNeighborUsers, bool isCachedMode)
    {
        IsCachedMode = isCachedMode;
        // Copies the candidate users, treating null as empty; this is the only public way to
        // replace that list.
        DynamicNeighborUsers = new List<DynamicNeighborUser>(currentNeighborUsers ?? Enumerable.Empty<DynamicNeighborUser>());
    }

    /// <summary>
    /// Resets the service to an empty, non-cached state; call the Initialize methods again before
    /// using it.
    /// </summary>
    public void TearDown()
    {
        DynamicNeighbors = null;
        DynamicNeighborUsers = null;
        IsNeighborEnabled = false;
        IsCachedMode = false;
    }

    public async Task<StatusResponse> UpdateNeighborsSettings(IList<DynamicNeighborItem> toAdd, IList<DynamicNeighborItemWithVersion> toRemove, IList<DynamicNeighborItemWithVersion> toEnable, IList<DynamicNeighborItemWithVersion> toDisable)
    {
        var query = new Dictionary<string, string>
        {
            { "cmd", "user" },
            { "action", "neighbors" },
        };
        // Newtonsoft serializes this with the keys toAdd, toEnable, toDisable and toRemove, each
        // an array of items holding nbrUserId, plus version in the last three.
        var body = new { toAdd, toEnable, toDisable, toRemove };
        var jsonBody = JsonConvert.SerializeObject(body);
        // Uses the same cmd/action query as GetNeighbors; only the POST verb marks it as a write.
        return await _restCallService.PostAsyncJson(query, jsonBody, "Error while updating neighbors settings");
    }

    /// <summary> handle real time update for neighbors here
    /// </summary>
    public void OnReceiveRealTimeUpdate()
    {
        // Runs on the dispatcher because it sets bound properties and replaces the collection that
        // views observe.
        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
        {
            // An update that arrives during a load is dropped, not queued.
            if (!Loading)
            {
                Loading = true;
                var result = await GetNeighbors();
                if (result.Status == (int)HttpStatusCode.OK && result.Data != null)
                {
                    var list = result.Data.ToList();

                    // After TearDown the list is null, so fetched data is discarded and
                    // OnNeighborUpdated is not raised.
                    if (DynamicNeighbors != null)
                    {
                        // Both sides are ordered by UserName before serializing, so a reorder
                        // alone is not a change, while any differing field is.
                        var currentData = JsonConvert.SerializeObject(DynamicNeighbors.OrderBy(n => n.UserName));
                        var updatedData = JsonConvert.SerializeObject(list.OrderBy(n => n.UserName));
                        if (updatedData != currentData)
                        {
                            // Display order is by FullName ignoring case, so "alice" comes before
                            // "Bob".
                            var neighbors = list.OrderBy(e => e.FullName, StringComparer.InvariantCultureIgnoreCase).ToList();

                            DynamicNeighbors = new ObservableCollection<DynamicNeighbor>(neighbors);
                            UpdateSelectable();
                            // The gateway hears only about real changes, and
                            // RefreshNeighborsIntoMedia itself skips cached mode.
                            RefreshNeighborsIntoMedia(neighbors);
                        }
                        // Raised after every successful fetch, even when nothing changed.
                        OnNeighborUpdated?.Invoke();
                    }
                }
                else
                {
                    // On a failed fetch the current list stays as it is.
                    _logService.Warn($"failed to load neighbors during real time update, keep the original neighbor list, " +
                            $"result [{result.Status}], data [data is null = {result.Data == null}]");
                }
                // Cleared so the next real-time update can run.
                Loading = false;
            }
        }));
    }

    /// <summary>
    /// Flag to track if any of the neighbor setting is on.
    /// </summary>
    public bool AnyNeighborSettingOn
    {
        get => _anyNeighborSettingOn;
        set => SetProperty(ref _anyNeighborSettingOn, value);
    }

    public IEnumerable<DynamicNeighbor> DynamicNeighbors
    {
        get => _dynamicNeighbors;
        set
        {
            // SetProperty returns true only when the value differs, so CanEnableNeighbors is
            // announced only on a real replacement.
            if (SetProperty(ref _dynamicNeighbors, value))
            {
                RaisePropertyChanged(nameof(CanEnableNeighbors));
            }
        }
    }

    public IEnumerable<DynamicNeighborUser> DynamicNeighborUsers
    {
        get => _dynamicNeighborUsers;
        private set => SetProperty(ref _dynamicNeighborUsers, value);
    }

    /// <summary>
    /// In cached mode this does nothing and keeps what InitializeNeighbors supplied. Unlike the
    /// real-time path, it does not check Loading, push to the gateway or raise OnNeighborUpdated.
    /// </summary>
    public async Task OnLoad()
    {
        if (!IsCachedMode)
        {
            Loading = true;
            var result = await GetNeighbors();
            if (result.Status == (int)HttpStatusCode.OK && result.Data != null)
            {
                var neighbors = result.Data.OrderBy(e => e.FullName, StringComparer.InvariantCultureIgnoreCase).ToList();
                DynamicNeighbors = new ObservableCollection<DynamicNeighbor>(neighbors);
                UpdateSelectable();
            }
            else
            {
                _logService.Warn($"failed to load neighbors during loading the page, keep the original neighbor list, " +
                    $"result [{result.Status}], data [data is null = {result.Data == null}]");
            }
            Loading = false;
        }
    }

    /// <summary>
    /// Removes the neighbor in place so bound views update, then refreshes selectability so that
    /// user can be picked again.
    /// </summary>
    public void RemoveDynamicNeighbor(DynamicNeighbor toRemove)
    {
        ((IList<DynamicNeighbor>)DynamicNeighbors)?.Remove(toRemove);
        UpdateSelectable();
    }

    /// <summary>
    /// Each new neighbor is enabled with Version -1. Users whose UserName is already present are
    /// skipped. This also skips repeats within toAdd, because each one joins the list before the
    /// next check.
    /// </summary>
    public void AddDynamicNeighbors(IList<DynamicNeighborUser> toAdd)
    {
        foreach (var neighborUser in toAdd)
        {
            if (DynamicNeighbors != null && DynamicNeighbors.All(n => n.UserName != neighborUser.UserName))
            {
                ((IList<DynamicNeighbor>)DynamicNeighbors)?.Add(new DynamicNeighbor
                {
                    FullName = neighborUser.Name,
                    IsEnabled = true,
                    UserName = neighborUser.UserName,
                    Version = -1,
                    Id = neighborUser.NeighborId
                });
                UpdateSelectable();
            }
        }
    }

    /// <summary>
    /// Set the flag for if any of the settings is on.
    /// </summary>
    public void OnLogin()
    {
        // Sets IsNeighborEnabled, not AnyNeighborSettingOn, from whether any neighbor is enabled.
        IsNeighborEnabled = DynamicNeighbors.Any(n => n.IsEnabled);
    }

    /// <summary>
    /// Fetch all neighbors who are registered on the acct.
    /// </summary>
    /// <returns>A Response that is a list of neighbors for the acct.</returns>
    private async Task<StatusResponse<DynamicNeighbor>> GetNeighbors()
    {
        var query = new Dictionary<string, string>
        {
            { "cmd", "user" },
            { "action", "neighbors" },
        };
        return await _restCallService.GetAsync<DynamicNeighbor>(query, "Error while retrieving neighbors from backend");
    }
    /// <summary>
    /// Passing force pushes to the gateway even in cached mode.
    /// </summary>
    public void RefreshNeighborsIntoMedia(IEnumerable<DynamicNeighbor> neighbors, bool force = false)
    {
        if (IsCachedMode && !force) return; // don't update if the system is in cached mode

        _logService.Info($"Neighbor list passed to media: {JsonConvert.SerializeObject(neighbors)}");

        // Maps UserName to Id for enabled neighbors only; with one enabled and one disabled
        // neighbor the map has one entry. Dictionary.Add throws if an enabled UserName repeats.
        var enabledNeighbors = new Dictionary<string, int>();
        foreach (var neighbor in neighbors.Where(n => n.IsEnabled))
        {
            enabledNeighbors.Add(neighbor.UserName, neighbor.Id);
        }

        _gatewayService.UpdateLocalUsers(enabledNeighbors);
    }

    /// <summary>
    /// An empty search text returns an empty list, not all users. Matching is on Name, and a null
    /// Name counts as "". Results are sorted by Name and capped at MAX_SEARCH_RESULTS.
    /// </summary>
    public IEnumerable<DynamicNeighborUser> Search(string searchText)
    {
        if (string.IsNullOrEmpty(searchText) || !_dynamicNeighborUsers.Any())
        {
            return Enumerable.Empty<DynamicNeighborUser>().ToList();
        }

        return _dynamicNeighborUsers
              .Where(u => MatchSearch(searchText, u.Name ?? ""))
              .OrderBy(x => x.Name)
              .Take(MAX_SEARCH_RESULTS)
              .ToList();
    }

    /// <summary>
    /// A candidate is selectable only if it is neither an existing neighbor nor in selectedUsers,
    /// matched by UserName. For example, with neighbors {ann} and selection {bob}, ann and bob are
    /// blocked and carol stays selectable.
    /// </summary>
    public void UpdateSelectable(IList<DynamicNeighborUser> selectedUsers = null)
    {
        foreach (var dynamicNeighborUser in DynamicNeighborUsers)
        {
            if (selectedUsers != null)
            {
                if (DynamicNeighbors != null)
                {
                    dynamicNeighborUser.IsSelectable =
                        !DynamicNeighbors.Any(d => string.Equals(d.UserName, dynamicNeighborUser.UserName)) &&
                        !selectedUsers.Any(s => string.Equals(s.UserName, dynamicNeighborUser.UserName));
                }
                else
                {
                    dynamicNeighborUser.IsSelectable =
                        !selectedUsers.Any(s => string.Equals(s.UserName, dynamicNeighborUser.UserName));
                }
            }
            else
            {
                // With no selection given, only existing neighbors block a user; a null neighbor
                // list leaves every user selectable.
                dynamicNeighborUser.IsSelectable = DynamicNeighbors == null ||
                                       !DynamicNeighbors.Any(
                                           d => string.Equals(d.UserName, dynamicNeighborUser.UserName));
            }
        }
    }

    public bool CanEnableNeighbors => DynamicNeighbors?.Count() >= 0;

    public bool IsNeighborEnabled
    {
        get => _isNeighborEnabled;
        set => SetProperty(ref _isNeighborEnabled, value);
    }

    public string SerializedData { get; set; }
}
