/*
 * Declares the neighbour-list service: its neighbour and setting state, loading neighbours and
 * neighbour users with a cached-mode flag, and sending add, remove, enable and disable changes
 * that yield a StatusResponse. It also covers searching users by text and a parameterless
 * OnNeighborUpdated event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameNix.Common.Models;
using DrameNix.Common.Neighbor;

namespace QuabeVia.Components.Neighbor;

/// <summary>
/// The neighbour list of the desk, as DynamicNeighborService holds it.
/// </summary>
public interface IDynamicNeighborService
{
    event Action OnNeighborUpdated;

    bool Loading { get; set; }

    bool AnyNeighborSettingOn { get; set; }

    IEnumerable<DynamicNeighbor> DynamicNeighbors { get; set; }

    bool IsNeighborEnabled { get; set; }

    string SerializedData { get; set; }

    void InitializeNeighbors(IEnumerable<DynamicNeighbor> currentNeighbors, bool isCachedMode);

    void InitializeNeighborUsers(IEnumerable<DynamicNeighborUser> currentNeighborUsers, bool isCachedMode);

    void TearDown();

    /// <summary>
    /// Additions are plain items, while the items to remove, enable or disable carry versions.
    /// </summary>
    Task<StatusResponse> UpdateNeighborsSettings(IList<DynamicNeighborItem> toAdd, IList<DynamicNeighborItemWithVersion> toRemove, IList<DynamicNeighborItemWithVersion> toEnable, IList<DynamicNeighborItemWithVersion> toDisable);

    void OnReceiveRealTimeUpdate();

    Task OnLoad();

    void RemoveDynamicNeighbor(DynamicNeighbor toRemove);

    void AddDynamicNeighbors(IList<DynamicNeighborUser> toAdd);

    void OnLogin();

    void RefreshNeighborsIntoMedia(IEnumerable<DynamicNeighbor> neighbors, bool force = false);

    IEnumerable<DynamicNeighborUser> Search(string searchText);

    /// <summary>
    /// selectedUsers may be omitted, in which case null is passed.
    /// </summary>
    void UpdateSelectable(IList<DynamicNeighborUser> selectedUsers = null);
}
