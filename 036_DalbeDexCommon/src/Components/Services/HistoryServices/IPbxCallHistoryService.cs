/*
 * Keeps call history as an observable collection of models, exposed through a filterable view and
 * a string-keyed lookup dictionary. An entry is opened by StartCall and closed by EndCall with a
 * time, or written in one step by LogCall. Contact additions, deletions and updates are pushed in
 * through the three contact callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Components.CallHistory;
using System.Collections.ObjectModel;
using DalbeDex.Common.Models;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;
using DrameNix.Common.Components.Core;

namespace DalbeDex.Common.Components.Services.HistoryServices
{
  public interface IPbxCallHistoryService : IDisposable
  {
    string FilterMode { get; set; }
    ICollectionView View { get; }
    ObservableCollection<CallHistoryModel> CallHistoryModels { get; }
    Dictionary<string, CallHistoryModel> CallHistoryLookupIndex { get; }
    void StartCall(CallModel cm, string contact, CallHistoryStates state, PhoneNumberType type, bool hideConferenceNumber = true);
    void EndCall(CallModel cm, DateTime dt);
    void LogCall(CallModel cm, string contact, CallHistoryStates state);

    void OnContactAdded(ContactInfo contact);
    void OnContactDeleted(ContactInfo contact);
    void OnContactUpdated(ContactInfo contact);
  }
}
