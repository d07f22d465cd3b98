// Stands in for the contract of the PBX key location methods, as PbxLocationCalculationMethodBase
// implements it.
using System.Collections.Generic;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9CallTypes.Pbx.Contracts;

namespace C9ButtonBoard.Services.Pbx;

/// <summary>
/// Works out which keys show which active calls; the standard and Cisco methods differ.
/// </summary>
public interface IPbxLocationCalculationMethod
{
    Dictionary<int, IPbxCallItem> CalculateAll(IButtonBoardMappingService mappingService, IList<IPbxCallItem> activeCalls, bool registered);

    /// <summary>
    /// Updates result for one call and yields the keys that changed.
    /// </summary>
    IEnumerable<int> CalculateSingle(IButtonBoardMappingService mappingService, IDictionary<int, IPbxCallItem> result, IPbxCallItem targetCallItem, bool isDisconnect, bool isAdded);
}
