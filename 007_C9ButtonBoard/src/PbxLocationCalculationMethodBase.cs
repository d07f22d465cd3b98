/*
 * Shared base for strategies that map calls to button-board positions, keyed by position number.
 * Subclasses supply full and incremental calculation, and the base supplies the speed-dial step.
 */
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts;
using DalbeDex.Common.Models;

namespace C9ButtonBoard;

public abstract class PbxLocationCalculationMethodBase : IPbxLocationCalculationMethod
{
    public abstract Dictionary<int, IPbxCallItem> CalculateAll(IButtonBoardMappingService mappingService,
        IList<IPbxCallItem> activeCalls, bool registered);

    public abstract IEnumerable<int> CalculateSingle(IButtonBoardMappingService mappingService,
        IDictionary<int, IPbxCallItem> result,
        IPbxCallItem targetCallItem, bool isDisconnect, bool isAdded);

    /// <summary>
    /// Lazy iterator: result changes only as the caller enumerates. Adding writes the call to every
    /// speed-dial position of its target contact, overwriting; removing yields only positions that
    /// were present.
    /// </summary>
    protected IEnumerable<int> CalculateSpeedDialMapping(IPbxCallItem call,
        IButtonBoardMappingService mappingService,
        IDictionary<int, IPbxCallItem> result, bool isAdd)
    {
        var positions = mappingService.GetAllSpeedDialPositionByContactId(call.TargetSpeedDial!.Id.ToString()).ToList();
        foreach (var position in positions)
        {
            if (isAdd)
            {
                result[position] = call;
                yield return position;
            }
            else if (result.Remove(position))
            {
                yield return position;
            }
        }
    }
}
