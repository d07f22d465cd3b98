// Stands in for the PBX call history contract that PbxCallHistoryService implements.
using System;

namespace C9CallTypes.Pbx.Services.HistoryServices
{
    /// <summary>
    /// Keeps call history entries and keeps contact names in them up to date.
    /// </summary>
    public interface IPbxCallHistoryService : IDisposable
    {
    }
}
