namespace C9ButtonBoard.Services.Pbx
{
	using System.Collections.Generic;
	using System.Linq;

	using C9ButtonBoard.Contracts.Services.Mapping;
	using C9CallTypes.Pbx.Contracts;

	/// <summary>
	/// This class represents the standard calculation method, where it will calculated against its extensions first followed by speed dials (removal of alias in the mapping, so that no longer can you map by alias or user id).
	/// </summary>
	/// <remarks>
	/// Calculation method for directly connected pbx, where it will calculate against extensions, followed by speed dials.
	/// </remarks>
	public class PbxLocationStandardCalculationMethod : PbxLocationCalculationMethodBase
	{
		/// <summary>
		/// Calculates the pbx item locations using this calculation method.
		/// </summary>
		/// <param name="mappingService">The mapping service containing the mapping information.</param>
		/// <param name="activeCalls">The current pbx calls details of the active calls.</param>
		/// <param name="registered">A value indicating whether the pbx is registered.</param>
		/// <returns>Returns the dictionary, where the key is the location number, and the item is the pbx call item itself.</returns>
		public override Dictionary<int, IPbxCallItem> CalculateAll(IButtonBoardMappingService mappingService, IList<IPbxCallItem> activeCalls, bool registered)
		{
			var result = new Dictionary<int, IPbxCallItem>();

			// An unregistered pbx or no calls gives an empty map, so no button shows a call.
			if (!registered || !activeCalls.Any())
			{
				return result;
			}

			foreach (var call in activeCalls)
			{
				if (call.TargetSpeedDial != null && !call.TargetSpeedDialUnlinked)
				{
					// Speed-dial positions are filled before the extension lookup, so the
					// free-button search below sees them as taken.
					this.CalculateSpeedDialMapping(call, mappingService, result, true).ToList();
				}

				// Only positions mapped to this call's extension, lowest position first.
				var extensionMapping = mappingService.Mappings
					.Where(kvp => kvp.Value.Type == MappingType.Extension)
					.Where(kvp => kvp.Value.Id == call.Extension)
					.OrderBy(x => x.Key)
					.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Id);

				var idle = this.TryFindExtension(call, extensionMapping, result);
				if (idle != -1)
				{
					// Each call takes at most one extension position; later calls on the same
					// extension move to the next free one.
					result[idle] = call;
				}
			}

			return result;
		}

		private int TryFindExtension(IPbxCallItem call, Dictionary<int, string> extensionMapping, IDictionary<int, IPbxCallItem> result)
		{
			// The first position with no call in result is returned; duplicate calls on an
			// extension spread across its buttons in key order.
			foreach (var extension in extensionMapping.Where(m => m.Value == call.Extension))
			{
				// need to find result mapping that is null (idle).
				if (result.ContainsKey(extension.Key) == false)
				{
					return extension.Key;
				}
			}

			// -1 means every mapped position is busy or the extension has no mapping, and the call
			// gets no extension button.
			return -1;
		}

		/// <summary>
		/// Calculates a single pbx call item using this calculation method.
		/// </summary>
		/// <param name="mappingService">The mapping service containing the mapping information.</param>
		/// <param name="result">The current pbx calculated location information.</param>
		/// <param name="targetCallItem">The target call item to be find an appropriate location for.</param>
		/// <param name="isDisconnect">A value indicating whether the update request is because of disconnected state.</param>
		/// <param name="isAdded">A value indicating whether the update request is because of new call.</param>
		/// <returns>Returns the location number of the pbx call item.</returns>
		/// <remarks>
		/// Used when wanting to get the location number of a call faster, rather than having to recalculate all pbx call items (this could be a large pbx speed dial and extension mapping).
		/// </remarks>
		public override IEnumerable<int> CalculateSingle(IButtonBoardMappingService mappingService, IDictionary<int, IPbxCallItem> result, IPbxCallItem targetCallItem, bool isDisconnect, bool isAdded)
		{
			// Nothing here runs, including the changes to result, until the caller enumerates the
			// returned sequence.
			if (isDisconnect)
			{
				if (targetCallItem.TargetSpeedDial != null && !targetCallItem.TargetSpeedDialUnlinked)
				{
					// Passing false clears the call's speed-dial positions instead of filling
					// them.
					foreach (var location in this.CalculateSpeedDialMapping(targetCallItem, mappingService, result, false))
					{
						yield return location;
					}
				}

				var existingCall = result.FirstOrDefault(r => ReferenceEquals(r.Value, targetCallItem));
				// A search with no match returns key 0 and a null value, so comparing with default
				// separates a real hit from a miss.
				if (!existingCall.Equals(default(KeyValuePair<int, IPbxCallItem>)))
				{
					// Freeing the position lets a later call on the same extension take it.
					result.Remove(existingCall.Key);
					yield return existingCall.Key;
				}
			}
			else if (isAdded)
			{
				if (targetCallItem.TargetSpeedDial != null && !targetCallItem.TargetSpeedDialUnlinked)
				{
					foreach (var location in this.CalculateSpeedDialMapping(targetCallItem, mappingService, result, true))
					{
						yield return location;
					}
				}

				var extensionMapping = mappingService.Mappings
					.Where(kvp => kvp.Value.Type == MappingType.Extension)
					.Where(kvp => kvp.Value.Id == targetCallItem.Extension)
					.OrderBy(x => x.Key)
					.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Id);

				var idle = this.TryFindExtension(targetCallItem, extensionMapping, result);
				if (idle != -1)
				{
					result[idle] = targetCallItem;
					yield return idle;
				}
			}
			else
			{
				if (targetCallItem.TargetSpeedDial != null)
				{
					if (!targetCallItem.TargetSpeedDialUnlinked)
					{
						// A linked speed dial keeps its positions; they are only reported so those
						// buttons refresh.
						foreach (var location in mappingService.GetAllSpeedDialPositionByContactId(targetCallItem.ContactId.ToString()))
						{
							yield return location;
						}
					}
					else
					{
						// A speed dial that has become unlinked is removed from its positions.
						foreach (var location in this.CalculateSpeedDialMapping(targetCallItem, mappingService, result, false))
						{
							yield return location;
						}
					}
				}

				// The call keeps its extension position and it is reported for refresh; result is
				// not changed here.
				var existingCall = result.FirstOrDefault(r => ReferenceEquals(r.Value, targetCallItem));
				if (!existingCall.Equals(default(KeyValuePair<int, IPbxCallItem>)))
				{
					yield return existingCall.Key;
				}
			}
		}
	}
}
