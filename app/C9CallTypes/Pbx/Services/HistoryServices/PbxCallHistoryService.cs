/*
 * Keeps an in-memory call history, newest first, in an observable list exposed through WPF's
 * default collection view, plus a dictionary keyed by each call's ConnectionStoreUniqueId.
 * StartCall and LogCall add each record to both. EndCall finds the record through the dictionary
 * to stamp the end time, so it has effect only after one of them ran for the same id. The view's
 * filter reads FilterMode to show all calls or only one call state, and the contact handlers patch
 * names, number types and favorite flags on matching records.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using C9CallTypes.Pbx.Services.CallManager;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;
using DrameNix.Common.Community;
using DrameNix.Contracts.Contacts;

namespace C9CallTypes.Pbx.Services.HistoryServices
{
    public class PbxCallHistoryService : IPbxCallHistoryService, IDisposable
    {
        private readonly IContactsRepository _contactsRepository;
        /// <summary>
        /// The shared default view of CallHistoryModels, so the filter attached here applies to
        /// every binding that uses that default view.
        /// </summary>
        private readonly ICollectionView _collectionView;
        private string _filterMode;

        public PbxCallHistoryService(IContactsRepository contactsRepository)
        {
            _contactsRepository = contactsRepository;
            CallHistoryModels = new ObservableCollection<CallHistoryModel>();
            CallHistoryLookupIndex = new Dictionary<string, CallHistoryModel>();
            _collectionView = CollectionViewSource.GetDefaultView(CallHistoryModels);
            _collectionView.Filter += OnFilter;
        }

        /// <summary>
        /// Empties the list and the index together so the two stay consistent. The filter stays
        /// attached.
        /// </summary>
        public void TearDown()
        {
            CallHistoryModels.Clear();
            CallHistoryLookupIndex.Clear();
        }

        public ObservableCollection<CallHistoryModel> CallHistoryModels { get; }
        public Dictionary<string, CallHistoryModel> CallHistoryLookupIndex { get; }

        public string FilterMode
        {
            get { return _filterMode; }
            // Refresh makes the view re-run OnFilter over every record with the new mode.
            set { _filterMode = value; _collectionView.Refresh(); }
        }

        public ICollectionView View { get { return _collectionView; } }

        /// <summary>
        /// "Dialed", "Missed" and "Answered" each keep a single call state and drop items that are
        /// not CallHistoryModel. A null or any other mode keeps everything. Mode strings are
        /// matched case-sensitively.
        /// </summary>
        private bool OnFilter(object call)
        {
            var cmCall = call as CallHistoryModel;
            switch (FilterMode)
            {
                case "Dialed":
                    if (cmCall == null) return false;
                    return cmCall.CallHistoryState == CallHistoryStates.OutgoingCallAnswered;
                case "Missed":
                    if (cmCall == null) return false;
                    return cmCall.CallHistoryState == CallHistoryStates.IncomingCallMissed;
                case "Answered":
                    if (cmCall == null) return false;
                    return cmCall.CallHistoryState == CallHistoryStates.IncomingCallAnswered;
                default: return true;
            }
        }

        public void OnContactAdded(ContactInfo contact)
        {
            // Records are matched by number rather than contact id, because they may not be linked
            // to any contact yet. Each match is linked to the contact, renamed, and takes the
            // contact's preferred number.
            foreach (var callHistoryRecord in CallHistoryModels.Where(p => p.PreferredNumberFormatted.IsSameNumber(contact.PreferredNumber)))
            {
                callHistoryRecord.ContactId = contact.Id;
                // Joins first and last names with a space, or uses the first name alone when the
                // last name is null or empty. For example, "Ann" and "Lee" give "Ann Lee", while
                // "Ann" and "" give "Ann".
                callHistoryRecord.ContactName = contact.FirstName + (String.IsNullOrEmpty(contact.LastName)
                    ? String.Empty
                    : " " + contact.LastName);
                callHistoryRecord.PhoneNumberType = contact.PreferredPhoneType;
                callHistoryRecord.PreferredNumberFormatted = contact.PreferredNumber;
                callHistoryRecord.IsNotFavorite = !contact.IsFavorite;
            }
        }

        public void OnContactDeleted(ContactInfo contact)
        {
            // Matched by contact id. The id and the number are kept, while the name, number type
            // and favorite flag fall back to unknown values.
            foreach (var callHistoryRecord in CallHistoryModels.Where(p => p.ContactId == contact.Id))
            {
                callHistoryRecord.ContactName = "Unknown Caller";
                callHistoryRecord.PhoneNumberType = PhoneNumberType.Unknown;
                callHistoryRecord.IsNotFavorite = true;
            }
        }

        public void OnContactUpdated(ContactInfo contact)
        {
            // Only records already linked to this contact by id are updated, using the same name
            // rule as OnContactAdded.
            foreach (var callHistoryRecord in CallHistoryModels.Where(p => p.ContactId == contact.Id))
            {
                callHistoryRecord.PhoneNumberType = contact.PreferredPhoneType;
                callHistoryRecord.ContactName = contact.FirstName + (String.IsNullOrEmpty(contact.LastName)
                    ? String.Empty
                    : " " + contact.LastName);
                callHistoryRecord.PreferredNumberFormatted = contact.PreferredNumber;
                callHistoryRecord.IsNotFavorite = !contact.IsFavorite;
            }
        }

        public void StartCall(CallModel cm, string contact, CallHistoryStates state, PhoneNumberType type,
            bool hideConferenceNumber = true)
        {
            // A second start for the same connection id is ignored, which also keeps the Add below
            // from meeting a duplicate key.
            if (CallHistoryLookupIndex.ContainsKey(cm.ConnectionStoreUniqueId)) return;
            // The dialed number wins when present. Otherwise hideConferenceNumber picks
            // GetContactNumber when true or the raw ConnectedNumber when false.
            var preferredNumberFormatted = String.IsNullOrEmpty(cm.DialedNumber)
                ? hideConferenceNumber ? cm.GetContactNumber() : cm.ConnectedNumber
                : cm.DialedNumber;
            // IsNotFavorite ends up true when no stored contact matches the chosen number.
            var contactExists =
                _contactsRepository.Contacts.Any(c => c.IsMatchingPhoneNumber(preferredNumberFormatted));

            var record = new CallHistoryModel
            {
                ContactId = cm.ContactId,
                ContactName = contact,
                IsNotFavorite = !contactExists,
                CallStartTime = cm.CallStartTime,
                ExtensionNumber = cm.Extension,
                PreferredNumberFormatted = preferredNumberFormatted,
                CallHistoryState = state,
                PhoneNumberType = cm.PhoneNumberType,
                UniqueCallIdentifier = cm.UniqueCallIdentifier,
            };

            CallHistoryLookupIndex.Add(cm.ConnectionStoreUniqueId, record);
            // Inserting at index 0 keeps the list newest first.
            CallHistoryModels.Insert(0, record);
        }

        public void EndCall(CallModel cm, DateTime dt)
        {
            // Unknown ids are ignored, so an end without a matching start changes nothing.
            if (!CallHistoryLookupIndex.ContainsKey(cm.ConnectionStoreUniqueId))
                return;
            var record = CallHistoryLookupIndex[cm.ConnectionStoreUniqueId];
            if (record != null)
                record.CallEndTime = dt;
        }

        /// <summary>
        /// Unlike StartCall, this makes no duplicate check, and Dictionary.Add throws
        /// ArgumentException if the id is already indexed, so callers must pass an id not yet
        /// recorded. The name and favorite state come from the call model, and the connection id
        /// doubles as the unique call identifier.
        /// </summary>
        public void LogCall(CallModel cm, string contact, CallHistoryStates state)
        {
            var record = new CallHistoryModel
            {
                ContactId = cm.ContactId,
                ContactName = cm.FarEndContactName,
                IsNotFavorite = !(cm.IsFavorite),
                CallStartTime = cm.CallStartTime,
                ExtensionNumber  = cm.Extension,
                PreferredNumberFormatted = String.IsNullOrEmpty(cm.DialedNumber)
                ? cm.GetContactNumber() : cm.DialedNumber,
                CallHistoryState = state,
                PhoneNumberType = cm.PhoneNumberType,
                UniqueCallIdentifier = cm.ConnectionStoreUniqueId,
            };

            CallHistoryLookupIndex.Add(cm.ConnectionStoreUniqueId, record);
            CallHistoryModels.Insert(0, record);
        }

        public void Dispose()
        {
        }
    }
}
