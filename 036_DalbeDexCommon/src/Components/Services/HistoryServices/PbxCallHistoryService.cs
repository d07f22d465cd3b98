/*
 * Keeps the call history as an observable list, newest entry first. A dictionary maps each call's
 * ConnectionStoreUniqueId to its row so the row can be found again when the call ends. StartCall
 * adds a row once per id, EndCall stamps its end time, and LogCall adds a row directly. A WPF
 * default collection view over the list applies FilterMode to show dialed, missed, answered or all
 * calls, and the contact notifications rewrite name, number type, number and favorite flag on
 * affected rows.
 */
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DrameNix.Common.Components.Core;


namespace DalbeDex.Common.Components.Services.HistoryServices
{
    public class PbxCallHistoryService : IPbxCallHistoryService, IDisposable
    {
        private readonly IContactsRepository _contactsRepository;
        private readonly ICollectionView     _collectionView;
        private          string              _filterMode;

        public ObservableCollection<CallHistoryModel> CallHistoryModels { get; }

        /// <summary>
        /// Keyed by ConnectionStoreUniqueId, and it must stay in step with CallHistoryModels;
        /// TearDown clears both together.
        /// </summary>
        public Dictionary<string, CallHistoryModel> CallHistoryLookupIndex { get; }

        public PbxCallHistoryService (IContactsRepository contactsRepository)
        {
            _contactsRepository = contactsRepository;

            CallHistoryModels = new ObservableCollection<CallHistoryModel>();

            CallHistoryLookupIndex = new Dictionary<string, CallHistoryModel>();

            _collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(CallHistoryModels);
            // The collection was created just above, so its new view has no filter yet and
            // OnFilter becomes the only predicate.
            _collectionView.Filter = _collectionView.Filter + OnFilter;
        }

        public void TearDown ()
        {
            CallHistoryModels.Clear();
            CallHistoryLookupIndex.Clear();
        }

        /// <summary>
        /// Every assignment refreshes the view so the filter runs again over all rows, even when
        /// the mode is unchanged.
        /// </summary>
        public string FilterMode
        {
            get => _filterMode;
            set
            {
                _filterMode = value;
                _collectionView.Refresh();
            }
        }

        public ICollectionView View => _collectionView;

        /// <summary>
        /// "Answered" maps to the Received state. Any other mode, including null, shows every row.
        /// Under a named mode, an item that is not a CallHistoryModel is hidden, because the
        /// null-conditional yields null, which never equals a state.
        /// </summary>
        private bool OnFilter (object call)
        {
            var ch = call as CallHistoryModel;

            switch (FilterMode)
            {
                case "Dialed":
                    return ch?.CallHistoryState == CallHistoryStates.Dialed;

                case "Missed":
                    return ch?.CallHistoryState == CallHistoryStates.Missed;

                case "Answered":
                    return ch?.CallHistoryState == CallHistoryStates.Received;

                default:
                    return true;
            }
        }

        #region IContactsChangedNotify

        /// <summary>
        /// Matches rows by number rather than by ContactId, then ties them to the contact and
        /// replaces the shown number with the contact's preferred number. The name is the first
        /// name plus a space and the last name, or the first name alone when the last name is
        /// empty; for example, "Ana" with "" gives "Ana".
        /// </summary>
        public void OnContactAdded (ContactInfo contact)
        {
            foreach (var call in CallHistoryModels.Where(p => p.PreferredNumberFormatted.IsSameNumber(contact.PreferredNumber)))
            {
                call.ContactId = contact.Id;
                call.ContactName = contact.FirstName + (string.IsNullOrEmpty(contact.LastName)
                    ? string.Empty
                    : " " + contact.LastName);
                call.PhoneNumberType = contact.PreferredPhoneType;
                call.PreferredNumberFormatted = contact.PreferredNumber;
                call.IsNotFavorite = !contact.IsFavorite;
            }
        }

        /// <summary>
        /// ContactId and the number stay on the row, so a later OnContactUpdated for the same id
        /// still matches it.
        /// </summary>
        public void OnContactDeleted (ContactInfo contact)
        {
            foreach (var call in CallHistoryModels.Where(p => p.ContactId == contact.Id))
            {
                call.ContactName = "Unknown Caller";
                call.PhoneNumberType = PhoneNumberType.Unknown;
                call.IsNotFavorite = true;
            }
        }

        public void OnContactUpdated (ContactInfo contact)
        {
            foreach (var call in CallHistoryModels.Where(p => p.ContactId == contact.Id))
            {
                call.PhoneNumberType = contact.PreferredPhoneType;
                call.ContactName = contact.FirstName + (string.IsNullOrEmpty(contact.LastName)
                    ? string.Empty
                    : " " + contact.LastName);
                call.PreferredNumberFormatted = contact.PreferredNumber;
                call.IsNotFavorite = !contact.IsFavorite;
            }
        }

        #endregion

        /// <summary>
        /// A call whose id is already indexed is ignored, so repeated start events for one
        /// connection produce a single row.
        /// </summary>
        public void StartCall (CallModel cm, string contact, DrameNix.Common.Components.CallHistory.CallHistoryStates state,
                               PhoneNumberType type, bool hideConferenceNumber = true)
        {
            if (CallHistoryLookupIndex.ContainsKey(cm.ConnectionStoreUniqueId))
            {
                return;
            }

            // The shown number is the dialed number when there is one. Otherwise it is
            // GetContactNumber by default, or the connected number when hideConferenceNumber is
            // false.
            var number = string.IsNullOrEmpty(cm.DialedNumber)
                ? (hideConferenceNumber
                    ? cm.GetContactNumber()
                    : cm.ConnectedNumber)
                : cm.DialedNumber;

            // The row counts as a favorite when any contact in the repository matches the number,
            // whatever that contact's own favorite flag says.
            var isNotInfavorite = !_contactsRepository.Contacts.Any(c => c.IsMatchingPhoneNumber(number));

            var call = new CallHistoryModel
            {
                ContactId = cm.ContactId,
                ContactName = contact,
                IsNotFavorite = isNotInfavorite,
                CallStartTime = cm.CallStartTime,
                ExtensionNumber = cm.Extension,
                PreferredNumberFormatted = number,
                CallHistoryState = state,
                PhoneNumberType = cm.PhoneNumberType,
                UniqueCallIdentifier = cm.UniqueCallIdentifier
            };
            CallHistoryLookupIndex.Add(cm.ConnectionStoreUniqueId, call);

            // Inserted at index 0 so the newest call comes first.
            CallHistoryModels.Insert(0, call);
        }

        public void EndCall (CallModel cm, DateTime dt)
        {
            // An end event for a call that was never started here is ignored.
            if (!CallHistoryLookupIndex.ContainsKey(cm.ConnectionStoreUniqueId))
            {
                return;
            }

            var call = CallHistoryLookupIndex[cm.ConnectionStoreUniqueId];
            if (call != null)
            {
                call.CallEndTime = dt;
            }
        }

        /// <summary>
        /// Adds a row without the duplicate check that StartCall makes; Dictionary.Add throws
        /// ArgumentException if the id is already indexed, for example after StartCall for the same
        /// call. The name, favorite flag and identifier come from the call model itself.
        /// </summary>
        public void LogCall (CallModel cm, string contact, DrameNix.Common.Components.CallHistory.CallHistoryStates state)
        {
            var call = new CallHistoryModel
            {
                ContactId = cm.ContactId,
                ContactName = cm.FarEndContactName,
                IsNotFavorite = !cm.IsFavorite,
                CallStartTime = cm.CallStartTime,
                ExtensionNumber = cm.Extension,
                PreferredNumberFormatted = string.IsNullOrEmpty(cm.DialedNumber) ? cm.GetContactNumber() : cm.DialedNumber,
                CallHistoryState = state,
                PhoneNumberType = cm.PhoneNumberType,
                UniqueCallIdentifier = cm.ConnectionStoreUniqueId
            };
            CallHistoryLookupIndex.Add(cm.ConnectionStoreUniqueId, call);

            CallHistoryModels.Insert(0, call);
        }

        public void Dispose ()
        {
        }
    }
}
