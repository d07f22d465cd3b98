// Stands in for the PBX call history contract that PbxCallHistoryService implements: the members of
// 036's contract (DalbeDex.Common.Components.Services.HistoryServices), in this part's types.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using C9CallTypes.Pbx.Services.CallManager;
using DrameNix.Common.Community;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;

namespace C9CallTypes.Pbx.Services.HistoryServices
{
    /// <summary>
    /// Extends IDisposable, so whoever creates the service disposes it once it is no longer needed.
    /// </summary>
    public interface IPbxCallHistoryService : IDisposable
    {
        string FilterMode { get; set; }
        /// <summary>
        /// An ICollectionView, which lets a bound WPF list sort, filter and group without changing
        /// its source.
        /// </summary>
        ICollectionView View { get; }
        ObservableCollection<CallHistoryModel> CallHistoryModels { get; }
        /// <summary>
        /// A Dictionary holds at most one model for each string key.
        /// </summary>
        Dictionary<string, CallHistoryModel> CallHistoryLookupIndex { get; }
        /// <summary>
        /// Callers that omit hideConferenceNumber pass true; the default is fixed where each call
        /// is compiled.
        /// </summary>
        void StartCall(CallModel cm, string contact, CallHistoryStates state, PhoneNumberType type, bool hideConferenceNumber = true);
        void EndCall(CallModel cm, DateTime dt);
        void LogCall(CallModel cm, string contact, CallHistoryStates state);
        void OnContactAdded(ContactInfo contact);
        void OnContactDeleted(ContactInfo contact);
        void OnContactUpdated(ContactInfo contact);
    }
}
