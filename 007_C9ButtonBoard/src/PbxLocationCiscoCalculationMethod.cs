/*
 * Places PBX calls on button-board positions for Cisco providers. A call fills the speed-dial
 * buttons linked to its contact and, for each SIP instance, one of the extension buttons mapped to
 * its extension, the n-th instance taking the n-th such button by ascending position. CalculateAll
 * rebuilds the map from all active calls. CalculateSingle updates a shared map for one call that
 * disconnected, was added or changed, yielding each position it touched. Both use TryFindExtension
 * to pick a free extension button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts;
using DalbeDex.Common;
using DalbeDex.Common.Models;
using DrameNix.Common.Pbx.Models;

namespace C9ButtonBoard
{
    public class PbxLocationCiscoCalculationMethod : PbxLocationCalculationMethodBase
    {
        public override Dictionary<int, IPbxCallItem> CalculateAll(IButtonBoardMappingService mappingService,
            IList<IPbxCallItem> activeCalls, bool registered)
        {
            var result = new Dictionary<int, IPbxCallItem>();

            // An unregistered board or one with no active calls gets an empty map.
            if (!registered || !activeCalls.Any())
                return result;

            foreach (var call in activeCalls)
            {
                if (call.TargetSpeedDial != null && !call.TargetSpeedDialUnlinked)
                    CalculateSpeedDialMapping(call, mappingService, result, true).ToList();

                // Extension buttons assigned to this call's extension in position order;
                // TryFindExtension indexes into this order.
                var extensionMapping = mappingService.Mappings
                    .Where(kvp => kvp.Value.Type == MappingType.Extension)
                    .Where(kvp => kvp.Value.Id == call.Extension)
                    .OrderBy(x => x.Key)
                    .Select(kvp => new KeyValuePair<int, string>(kvp.Key, kvp.Value.Id))
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                // One adaptor per SIP instance, dropping those whose id resolves to -1; here each
                // instance keeps its own privacy flag.
                var instances = call.ExtendedSipInstances
                    .Select(i =>
                        new PbxCallItemAdaptor(call, PbxPrivacyExtension.GetInstanceId(i.CallInstanceId),
                            i.IsPrivacyOn, call.IsPriorityOn))
                    .Where(i => i.InstanceId != -1)
                    .ToList();

                foreach (var instance in instances)
                {
                    var position = TryFindExtension(instance, extensionMapping, result);
                    if (position == -1)
                        continue;

                    result[position] = instance;
                }
            }

            return result;
        }

        private int TryFindExtension(IPbxCallItem call, Dictionary<int, string> extensionMapping,
            IDictionary<int, IPbxCallItem> result)
        {
            // Instance ids are 1-based: with extension buttons at 3, 7 and 12, instance 2 gives
            // index 1 and position 7, while instance 4 is out of range and gives -1. A position
            // already in result also gives -1.
            var position = call.InstanceId - 1;
            if (position < extensionMapping.Count && position >= 0)
            {
                var kvp = extensionMapping.ElementAt(position);
                if (!result.ContainsKey(kvp.Key))
                    return kvp.Key;
            }

            return -1;
        }

        /// <summary>
        /// Lazy iterator: result is modified only as the returned positions are enumerated, so the
        /// caller must consume the whole sequence for the update to land.
        /// </summary>
        public override IEnumerable<int> CalculateSingle(IButtonBoardMappingService mappingService,
            IDictionary<int, IPbxCallItem> result, IPbxCallItem targetCallItem, bool isDisconnect, bool isAdded)
        {
            if (isDisconnect)
            {
                // A linked speed dial has its positions assigned to the target in add mode and
                // reported before the extension entries are cleared.
                if (targetCallItem.TargetSpeedDial != null && !targetCallItem.TargetSpeedDialUnlinked)
                {
                    foreach (var position in CalculateSpeedDialMapping(targetCallItem, mappingService, result, true))
                    {
                        yield return position;
                    }
                }

                // Every entry whose value compares equal to the target is collected first, then
                // removed and yielded one by one.
                var existingInstances = result.Where(kvp => Equals(kvp.Value, targetCallItem)).ToList();
                foreach (var existingInstance in existingInstances)
                {
                    result.Remove(existingInstance.Key);
                    yield return existingInstance.Key;
                }
            }
            else if (isAdded)
            {
                if (targetCallItem.TargetSpeedDial != null && !targetCallItem.TargetSpeedDialUnlinked)
                {
                    foreach (var position in CalculateSpeedDialMapping(targetCallItem, mappingService, result, true))
                        yield return position;
                }

                var extensionMapping = mappingService.Mappings
                    .Where(kvp => kvp.Value.Type == MappingType.Extension)
                    .Where(kvp => kvp.Value.Id == targetCallItem.Extension)
                    .OrderBy(x => x.Key)
                    .Select(kvp => new KeyValuePair<int, string>(kvp.Key, kvp.Value.Id))
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                // Unlike CalculateAll, a call active on the UI applies its own privacy flag to
                // every instance.
                var instances = targetCallItem.ExtendedSipInstances.Select(i =>
                        new PbxCallItemAdaptor(targetCallItem, PbxPrivacyExtension.GetInstanceId(i.CallInstanceId),
                            targetCallItem.IsActiveOnUi ? targetCallItem.IsPrivacyOn : i.IsPrivacyOn,
                            targetCallItem.IsPriorityOn))
                    .Where(i => i.InstanceId != -1)
                    .ToList();

                foreach (var instance in instances)
                {
                    var position = TryFindExtension(instance, extensionMapping, result);
                    if (position == -1)
                        continue;

                    result[position] = instance;
                    yield return position;
                }
            }
            else
            {
                // Update case: linked speed-dial positions are only reported for redraw, while an
                // unlinked speed dial is removed from result.
                if (targetCallItem.TargetSpeedDial != null)
                {
                    if (!targetCallItem.TargetSpeedDialUnlinked)
                    {
                        foreach (var position in mappingService.GetAllSpeedDialPositionByContactId(
                                     targetCallItem
                                         .ContactId.ToString()))
                            yield return position;
                    }
                    else
                    {
                        foreach (var position in CalculateSpeedDialMapping(targetCallItem, mappingService, result,
                                     false))
                            yield return position;
                    }
                }

                var extensionMapping = mappingService.Mappings
                    .Where(kvp => kvp.Value.Type == MappingType.Extension)
                    .Where(kvp => kvp.Value.Id == targetCallItem.Extension)
                    .OrderBy(x => x.Key)
                    .Select(kvp => new KeyValuePair<int, string>(kvp.Key, kvp.Value.Id))
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                var oldInstances = result.Where(kvp => Equals(kvp.Value, targetCallItem) &&
                                                       extensionMapping.ContainsKey(kvp.Key)).ToList();

                // Instance id to privacy flag, true only for a non-active instance with privacy
                // on; a repeated id keeps the last flag.
                var newInstances = new Dictionary<int, bool>();
                foreach (var instance in targetCallItem.ExtendedSipInstances)
                {
                    var instanceId = PbxPrivacyExtension.GetInstanceId(instance.CallInstanceId);
                    if (instanceId != -1)
                        newInstances[instanceId] = instance.CallInstanceId != targetCallItem.ActiveInstance &&
                                                   instance.IsPrivacyOn;
                }

                // Old and new are reconciled in three passes: vanished instances are removed,
                // surviving ones get their privacy updated, and new ids are placed on a free
                // button. Example: old ids 1 and 2, new ids 2 and 3 removes 1, updates 2, then
                // tries to place 3.
                foreach (var oldInstance in oldInstances.Where(o => !newInstances.ContainsKey(o.Value.InstanceId)))
                {
                    result.Remove(oldInstance.Key);
                    yield return oldInstance.Key;
                }

                foreach (var oldInstance in oldInstances.Where(o => newInstances.ContainsKey(o.Value.InstanceId)))
                {
                    // Changed in place on the existing adaptor, so the position is yielded without
                    // reassigning it.
                    oldInstance.Value.IsPrivacyOn = newInstances[oldInstance.Value.InstanceId];
                    yield return oldInstance.Key;
                }

                foreach (var newInstance in newInstances.Where(n => oldInstances.All(o => o.Value.InstanceId != n.Key)))
                {
                    var newCallItem = new PbxCallItemAdaptor(targetCallItem, newInstance.Key, newInstance.Value,
                        targetCallItem.IsPriorityOn);
                    // A new instance gets no button when its slot is out of range or already
                    // taken.
                    var position = TryFindExtension(newCallItem, extensionMapping, result);

                    if (position == -1)
                        continue;

                    result[position] = newCallItem;
                    yield return position;
                }
            }
        }
    }
}
