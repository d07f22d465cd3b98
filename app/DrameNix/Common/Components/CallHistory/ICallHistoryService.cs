/*
 * Declares a disposable call history service that exposes an observable entry list, filter and
 * search state, and two change events. Its Update methods each take a reference string as their
 * first argument, plus details for that call type. Setup and OnLogOff are the only members
 * returning Task; every other method is synchronous. Entries move through StartCall, EndCall and
 * LogCall, and the unseen total is read with GetUnseenCallHistoryCount and handled with
 * ResetUnseenCallHistoryCount.
 */
using MineTra.Contracts;
using C9StateMachine;
using C9CallTypes.Intercom.Contracts;
using System.Collections.ObjectModel;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.DialPadState;
using System.Collections.Specialized;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.CallHistory
{
    public interface ICallHistoryService : IDisposable
    {
        event EventHandler RefreshUnseenCallHistoryEvent;
        event EventHandler RefreshFilterEvent;
        /// <summary>
        /// localOnly defaults to false, so Clear() with no argument is the same call as
        /// Clear(false).
        /// </summary>
        void Clear(bool localOnly = false);
        bool IsCallHistoryOpened { get; set; }
        bool DisplayClearHistoryBtn { get; set; }
        /// <summary>
        /// These filter collections have setters, so the whole instance can be replaced; a handler
        /// attached to the old instance's CollectionChanged would not see edits made to the new
        /// one.
        /// </summary>
        ObservableCollection<string> SelectedCallTypes { get; set; }
        ObservableCollection<string> SelectedExtensionNumbers { get; set; }
        ObservableCollection<string> Extensions { get; set; }
        CallHistoryStatus SelectedCallHistoryStatus { get; set; }
        bool Notify { get; set; }
        string SearchText { get; set; }
        bool IsSearching { get; }
        /// <summary>
        /// Entries has only a getter, so callers can change the collection's contents but cannot
        /// replace the collection through this interface.
        /// </summary>
        ObservableCollection<ICallHistoryEntry> Entries { get; }
        /// <summary>
        /// participants is nullable and defaults to null, so the one-argument form passes no list
        /// at all rather than an empty one.
        /// </summary>
        void UpdateCloudDialToneEntryParticipants(string c9refNum, IList<Session>? participants = null);
        void UpdateCloudDialToneCallerId(string c9refNum, string sessionCallerId);
        /// <summary>
        /// The seven leading arguments are required; isFailed and isBusy both default to false.
        /// </summary>
        void UpdateCloudDialToneHistory(string c9ref, CdtTransitionAction[] cdtTransitionActions, string extensionDisplayName, string sessionCallerId, string dialedNumber, bool isOutgoing, string preferredLineAppearance, bool isFailed = false, bool isBusy = false);
        /// <summary>
        /// The ShoutDown, RingDown, Intercom and NonMulticastHoot updates each take both an old and
        /// a new state of their own enum, plus subscriber and caller lists.
        /// </summary>
        void UpdateShoutDownHistory(string c9ref, string label, ShoutDownState oldState, ShoutDownState newState, IList<string> subscribers, IList<string> callers);
        void UpdateRingDownHistory(string c9ref, string label, RingDownState oldState, RingDownState newState, IList<string> subscribers, IList<string> callers, RingDownTransitionAction[] transitionActions, bool showPopup, string participantString);
        void UpdateIntercomHistory(string c9ref, string label, IntercomState oldState, IntercomState newState, bool isOutgoing, IList<string> subscribers, IList<string> callers, TransitionAction[] transitionActions, IntercomType intercomType, ICollection<string> farEndUsers, string note);
        /// <summary>
        /// Only newState is passed here, and every argument after it is optional: the three strings
        /// default to null and the two flags to false.
        /// </summary>
        void UpdateSipDynamicIcmHistory(string c9ref, TransitionAction[] transitionActions, IntercomState newState, string userName = null, string callerIdInfo = null, string farendPhoneNumber = null, bool isOutgoing = false, bool isSpeedDial = false);
        Task OnLogOff();
        Task Setup();
        void StartCall(ICallHistoryEntry entry);
        void EndCall(ICallHistoryEntry entry);
        void LogCall(ICallHistoryEntry entry);
        void RemoveEntry(string c9refNum, string requestId = "");
        void OnContactChanged(string firstName, string lastName, string phoneNumber);
        void OnSearch();
        /// <summary>
        /// Returns bool, unlike the void and Task redial methods of ICallHistoryRedialService, so
        /// callers get a result back on this path.
        /// </summary>
        bool OnRedial(ICallHistoryEntry entry, InvokeSource invokeSource);
        int GetUnseenCallHistoryCount();
        void ResetUnseenCallHistoryCount();
        void RefreshCanAdd();
        /// <summary>
        /// Takes object and returns bool, so the method group converts to Predicate&lt;object&gt;
        /// and can be used as a collection view filter.
        /// </summary>
        bool OnFilter(object call);
        void UpdateNonMulticastHootHistory(string c9ref, string label, HootState oldState, HootState newState, IList<string> subscribers, IList<string> callers, int maxTalkers);
        void CloseHistoryEntry(string c9ref);
        /// <summary>
        /// Takes the raw NotifyCollectionChangedEventArgs, so a CollectionChanged handler on
        /// SelectedCallTypes can forward its e argument unchanged.
        /// </summary>
        void OnCallTypeFilterChanged(NotifyCollectionChangedEventArgs e);
    }
}
