/*
 * Shared base for the PBX location calculation methods: subclasses supply the full and the
 * per-call calculation, and the helper moves a speed-dial call onto or off every board position
 * mapped to its target contact.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Contracts.Services.Mapping;

namespace C9ButtonBoard.Services.Pbx; 

public abstract class PbxLocationCalculationMethodBase : IPbxLocationCalculationMethod
{
    public abstract Dictionary<int, IPbxCallItem> CalculateAll(
        IButtonBoardMappingService mappingService, 
        IList<IPbxCallItem> activeCalls, 
        bool registered);

    public abstract IEnumerable<int> CalculateSingle(
        IButtonBoardMappingService mappingService, 
        IDictionary<int, IPbxCallItem> result, 
        IPbxCallItem targetCallItem,
        bool isDisconnect,
        bool isAdded);

    /// <summary>
    /// An iterator, so result changes only as positions are enumerated; adding overwrites and
    /// reports every position, while removing reports only positions that held an entry.
    /// </summary>
    protected IEnumerable<int> CalculateSpeedDialMapping(IPbxCallItem call, IButtonBoardMappingService mappingService, IDictionary<int, IPbxCallItem> result, bool isAdd)
    {
        var positions = mappingService.GetAllSpeedDialPositionByContactId(call.TargetSpeedDial.Id.ToString()).ToList();
        foreach (var position in positions)
        {
            if (isAdd)
            {
                result[position] = call;
                yield return position;
            }
            else
            {
                if (result.Remove(position))
                    yield return position;
            }
        }
    }
}
