/*
 * Tracks named groups of button view models, each optionally bound to an audio device target. The
 * groups are fixed at construction; callers bind devices and add items, query groups by device,
 * move keys out of groups, and reset all groups with CleanupRegisteredItems.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using QuabeVia.Components.DialBoard.Button;

namespace QuabeVia.Components.DialBoard
{
    public class DynamicGroupLookupCollection : Dictionary<string, DynamicGroupLookup>
    {
        public DynamicGroupLookupCollection(params string[] keys)
        {
            foreach (var key in keys)
            {
                // The indexer overwrites, so a repeated key yields one group rather than an
                // exception.
                this[key] = new DynamicGroupLookup(key);
            }
        }

        /// <summary>
        /// Counts items only in groups bound to a device, so groups with target None add
        /// nothing.
        /// </summary>
        public int GetCountOfTargetDevice()
        {
            return Values.Where(v => v.TargetDevice == AudioDeviceTarget.Mic ||
                                     v.TargetDevice == AudioDeviceTarget.LeftHandset ||
                                     v.TargetDevice == AudioDeviceTarget.RightHandset)
                .Sum(v => v.RegisteredItems.Count);
        }

        public void CleanupRegisteredItems()
        {
            foreach (var val in Values)
            {
                val.RegisteredItems.Clear();
                val.TargetDevice = AudioDeviceTarget.None;
            }
        }

        public DynamicGroupLookup RetrieveAnotherGroupWithSameDevice(string groupDifferentFrom, AudioDeviceTarget device)
        {
            // Returns the first match in enumeration order, or null; passing None matches any
            // unbound group.
            return Values.FirstOrDefault(v => v.TargetDevice == device && v.Key != groupDifferentFrom);
        }

        public DynamicGroupLookup RetrieveGroupWithDevice(AudioDeviceTarget device)
        {
            return Values.FirstOrDefault(v => v.TargetDevice == device);
        }

        public DynamicGroupLookup RemoveItemFromGroup(string key)
        {
            // Unbound groups are searched first, so when a key is held by both an unbound and a
            // bound group, only the unbound group loses it.
            var groupForDevice = Values.FirstOrDefault(v => v.RegisteredItems.ContainsKey(key) && v.TargetDevice == AudioDeviceTarget.None);
            if (groupForDevice == null)
            {
                groupForDevice = Values.FirstOrDefault(v => v.RegisteredItems.ContainsKey(key) && v.TargetDevice != AudioDeviceTarget.None);
            }
            // Returns null when no group holds the key or when TryRemove loses a race with another
            // thread.
            if (groupForDevice != null && groupForDevice.RegisteredItems.TryRemove(key, out _))
            {
                return groupForDevice;
            }

            return null;
        }

        public void ClearFromOtherGroup(string c9RefNum, AudioDeviceTarget audioDeviceType)
        {
            // With device Mic, a LeftHandset group loses the key, while Mic groups and unbound
            // groups keep it.
            foreach (var otherGroup in Values.Where(v => v.TargetDevice != audioDeviceType && v.TargetDevice != AudioDeviceTarget.None && v.RegisteredItems.ContainsKey(c9RefNum)))
            {
                otherGroup.RegisteredItems.TryRemove(c9RefNum, out _);
            }
        }
    }

    public class DynamicGroupLookup
    {

        public string Key { get; }
        public AudioDeviceTarget TargetDevice { get; set; }
        /// <summary>
        /// Keyed by the same string key that RemoveItemFromGroup and ClearFromOtherGroup take.
        /// </summary>
        public ConcurrentDictionary<string, ButtonViewModel> RegisteredItems { get; }

        public DynamicGroupLookup(string key)
        {
            Key = key;
            RegisteredItems = new ConcurrentDictionary<string, ButtonViewModel>();
            TargetDevice = AudioDeviceTarget.None;
        }
    }
}
