/*
 * Maps PBX calls onto button-board positions by pairing each SIP call instance with a button
 * mapped to the call's extension. CalculateAll rebuilds the whole position-to-call dictionary from
 * the active call list. CalculateSingle updates a caller-owned result dictionary for one call and
 * yields each position it touches. Both use TryFindExtension, which gives instance number N the
 * Nth extension button in ascending key order, unless that button is already taken.
 * CalculateSingle is an iterator, so its changes to result happen only as the caller enumerates
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Elements.Buttons;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Utility;

namespace C9ButtonBoard.Services.Pbx
{
    public class PbxLocationCiscoCalculationMethod : PbxLocationCalculationMethodBase
    {
        public override Dictionary<int, IPbxCallItem> CalculateAll( IButtonBoardMappingService mappingService, IList<IPbxCallItem> activeCalls, bool registered )
        {
            var newItemList = new Dictionary<int, IPbxCallItem>();
            // When not registered or with no calls, an empty dictionary is returned, so no button
            // shows a call.
            if( !registered || !activeCalls.Any() ) return newItemList;

            foreach( var call in activeCalls )
            {
                if( call.TargetSpeedDial != null && !call.TargetSpeedDialUnlinked )
                {
                    // ToList forces full enumeration of the returned sequence; the positions
                    // themselves are discarded here.
                    CalculateSpeedDialMapping( call, mappingService, newItemList, true ).ToList();
                }

                // Extension buttons showing this call's extension, keyed by position and added in
                // ascending key order; TryFindExtension picks from this by index.
                var extensionMapping = mappingService.Mappings
                                                     .Where( kvp => kvp.Value.Type == MappingType.Extension )
                                                     .Where( kvp => kvp.Value.Id == call.Extension )
                                                     .OrderBy( x => x.Key )
                                                     .ToDictionary( kvp => kvp.Key, kvp => kvp.Value.Id );

                // One adaptor per SIP instance, carrying that instance's privacy flag; instances
                // whose id comes back as -1 are dropped.
                var callItems = call.ExtendedSipInstances.Select( i => new PbxCallItemAdaptor( call, i.CallInstanceId.GetInstanceId(), i.IsPrivacyOn, call.IsPriorityOn ) )
                                    .Where( i => i.InstanceId != -1 )
                                    .ToList();

                foreach( var pbxCallItemAdaptor in callItems )
                {
                    var id = TryFindExtension( pbxCallItemAdaptor, extensionMapping, newItemList );
                    // A position already filled by an earlier call or instance is left alone,
                    // because TryFindExtension returns -1 for it.
                    if( id != -1 ) newItemList[id] = pbxCallItemAdaptor;
                }
            }

            return newItemList;
        }

        private int TryFindExtension( IPbxCallItem call, Dictionary<int, string> extensionMapping, IDictionary<int, IPbxCallItem> result )
        {
            // Instance ids count from 1. With mapping keys {4, 7, 9}, instance 2 gives index 1 and
            // key 7, while instance 4 gives index 3, which is out of range, so the result is -1.
            var index = call.InstanceId - 1;
            if( index < extensionMapping.Count && index >= 0 )
            {
                var first = extensionMapping.ElementAt( index );
                // An occupied slot yields -1 rather than falling through to another free button.
                if( !result.ContainsKey( first.Key ) )
                    return first.Key;
            }

            return -1;
        }

        /// <summary>
        /// Disconnect removes the call's entries, added places new instances, and any other update
        /// refreshes existing ones; each yielded position is one whose display may have changed,
        /// and a position can be yielded more than once.
        /// </summary>
        public override IEnumerable<int> CalculateSingle( IButtonBoardMappingService mappingService, IDictionary<int, IPbxCallItem> result, IPbxCallItem targetCallItem, bool isDisconnect, bool isAdded )
        {
            if( isDisconnect )
            {
                if( targetCallItem.TargetSpeedDial != null && !targetCallItem.TargetSpeedDialUnlinked )
                {
                    foreach( var position in CalculateSpeedDialMapping( targetCallItem, mappingService, result, false ) )
                        yield return position;
                }

                // Snapshot with ToList before removing, since removing from result while
                // enumerating it would throw.
                var oldInstances = result.Where( kvp => Equals( kvp.Value, targetCallItem ) ).ToList();

                foreach( var old in oldInstances )
                {
                    result.Remove( old.Key );
                    yield return old.Key;
                }
            }
            else
            {
                if( isAdded )
                {
                    if( targetCallItem.TargetSpeedDial != null && !targetCallItem.TargetSpeedDialUnlinked )
                    {
                        foreach( var position in CalculateSpeedDialMapping( targetCallItem, mappingService, result, true ) )
                            yield return position;
                    }
                    var extensionMapping = mappingService.Mappings
                                                         .Where( kvp => kvp.Value.Type == MappingType.Extension )
                                                         .Where( kvp => kvp.Value.Id == targetCallItem.Extension )
                                                         .OrderBy( x => x.Key )
                                                         .ToDictionary( kvp => kvp.Key, kvp => kvp.Value.Id );

                    // Unlike CalculateAll, a call active on the UI uses its call-level privacy
                    // flag for every instance instead of each instance's own flag.
                    var callItems = targetCallItem.ExtendedSipInstances.Select( i => new PbxCallItemAdaptor( targetCallItem, i.CallInstanceId.GetInstanceId(), targetCallItem.IsActiveOnUi ? targetCallItem.IsPrivacyOn : i.IsPrivacyOn, targetCallItem.IsPriorityOn ) )
                                                   .Where( i => i.InstanceId != -1 )
                                                   .ToList();

                    foreach( var ourInstance in callItems )
                    {
                        var id = TryFindExtension( ourInstance, extensionMapping, result );
                        if( id != -1 )
                        {
                            result[id] = ourInstance;
                            yield return id;
                        }
                    }
                }
                else
                {
                    if( targetCallItem.TargetSpeedDial != null )
                    {
                        if( !targetCallItem.TargetSpeedDialUnlinked ) {
                            // A linked speed dial is only reported for redraw at every speed-dial
                            // position of the contact; result is not changed here.
                            foreach( var id in mappingService.GetAllSpeedDialPositionByContactId( targetCallItem.ContactId.ToString() ) )
                                yield return id;
                        }
                        else
                        {
                            foreach( var position in CalculateSpeedDialMapping( targetCallItem, mappingService, result, false ) )
                                yield return position;
                        }
                    }

                    var extensionMapping = mappingService.Mappings
                                                         .Where( kvp => kvp.Value.Type == MappingType.Extension )
                                                         .Where( kvp => kvp.Value.Id == targetCallItem.Extension )
                                                         .OrderBy( x => x.Key )
                                                         .ToDictionary( kvp => kvp.Key, kvp => kvp.Value.Id );

                    // Only entries on this call's extension buttons are compared, so entries
                    // elsewhere, such as speed dials, are not removed or rewritten below.
                    var oldInstances = result.Where( kvp => Equals( kvp.Value, targetCallItem ) && extensionMapping.ContainsKey( kvp.Key ) )
                                             .ToList();

                    var newInstances = new Dictionary<int, bool>();
                    foreach( var i in targetCallItem.ExtendedSipInstances )
                    {
                        var id = i.CallInstanceId.GetInstanceId();
                        // Privacy is shown only on a non-active instance whose privacy is on; the
                        // active instance is always false, even when its privacy is on.
                        if( id != -1 ) newInstances[id] = i.CallInstanceId != targetCallItem.ActiveInstance && i.IsPrivacyOn;
                    }

                    // Instances that no longer exist in the call free their buttons.
                    foreach( var old in oldInstances.Where( o => !newInstances.ContainsKey( o.Value.InstanceId ) ) )
                    {
                        result.Remove( old.Key );
                        yield return old.Key;
                    }

                    foreach( var old in oldInstances.Where( o => newInstances.ContainsKey( o.Value.InstanceId ) ) )
                    {
                        // Surviving instances keep their button; the adaptor already in result is
                        // updated in place with the new privacy value.
                        old.Value.IsPrivacyOn = newInstances[old.Value.InstanceId];
                        yield return old.Key;
                    }

                    // Instances not yet shown get a fresh adaptor and the button matching their
                    // instance number, if that button is free.
                    foreach( var newInstance in newInstances.Where( n => oldInstances.All( o => o.Value.InstanceId != n.Key ) ) )
                    {
                        var ourInstance = new PbxCallItemAdaptor( targetCallItem, newInstance.Key, newInstance.Value, targetCallItem.IsPriorityOn );
                        var id = TryFindExtension( ourInstance, extensionMapping, result );
                        if( id != -1 )
                        {
                            result[id] = ourInstance;
                            yield return id;
                        }
                    }
                }
            }
        }
    }
}
