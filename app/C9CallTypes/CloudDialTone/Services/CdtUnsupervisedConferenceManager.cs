/*
 * Tracks, for each conference id, which line appearances belong to an unsupervised conference and
 * which of them is currently connected. It keeps each appearance's joined-via-other flag in step
 * with that state. Every change to the conference dictionary is queued on the dispatcher with
 * BeginInvoke and runs later on the dispatcher thread. Because of that, a Get made right after an
 * add or remove on that thread may not see the change yet. Get reads on the dispatcher thread and
 * blocks to marshal there when called from elsewhere. The small DTO classes only hold data, with
 * their collections created empty.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace C9CallTypes.CloudDialTone.Services
{
    public class C9Ref
    {
        public string C9RefNum { get; }

        public C9Ref(string c9refNum)
        {
            C9RefNum = c9refNum;
        }
    }

    public class ParticipantsDto
    {
        public IList<C9Ref> Participants { get; }

        public ParticipantsDto()
        {
            Participants = new List<C9Ref>();
        }
    }

    public class SocketResponseInfo
    {
        /// <summary>
        /// Starts empty but is settable, so a caller can replace it, including with null.
        /// </summary>
        public Dictionary<string, string> SocketIds { get; set; }
        public string ConferenceId { get; set; }

        public SocketResponseInfo()
        {
            SocketIds = new Dictionary<string, string>();
        }
    }

    public class UnsupervisedSocketResponseInfo
    {
        public Dictionary<string, string> SocketIds { get; set; }
        public string MeetingId { get; set; }

        public UnsupervisedSocketResponseInfo()
        {
            SocketIds = new Dictionary<string, string>();
        }
    }

    public class CdtUnsupervisedConferenceManager : ICdtUnsupervisedConferenceManager
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        /// <summary>
        /// Keyed by conference id and read or written only on the dispatcher thread, so it needs no
        /// lock.
        /// </summary>
        private readonly Dictionary<string, UnsupervisedConferenceInfo> _conferences;

        public CdtUnsupervisedConferenceManager(
            IDispatcherProvider dispatcherProvider)
        {
            _dispatcherProvider = dispatcherProvider;
            _conferences = new Dictionary<string, UnsupervisedConferenceInfo>();
        }

        public void AddOrCreate(string conferenceId, ICdtExtensionAppearanceModel la)
        {
            // Creates the conference on first use and skips an appearance that is already listed,
            // so adding the same one twice has no effect.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!_conferences.TryGetValue(conferenceId, out var confInfo))
                {
                    _conferences[conferenceId] = new UnsupervisedConferenceInfo();
                }

                if (!_conferences[conferenceId].RelatedAppearances.Contains(la))
                {
                    _conferences[conferenceId].AddRelated(la);
                }
            }));
        }

        public void RemoveOrDelete(string conferenceId, ICdtExtensionAppearanceModel la)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // An unknown conference id is ignored, and a conference is dropped once its last
                // appearance is removed.
                if (_conferences.TryGetValue(conferenceId, out var confInfo))
                {
                    confInfo.DeleteRelated(la);
                    if (!confInfo.RelatedAppearances.Any())
                    {
                        _conferences.Remove(conferenceId);
                    }
                }
            }));
        }

        public void UpdateConnected(IList<ICloudDialToneConnection> cloudDialToneConnections)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each known conference gets the connection with its id or null, so a conference
                // with no matching connection has its connected appearance cleared.
                foreach (var kvp in _conferences)
                {
                    var cdtConnection = cloudDialToneConnections.FirstOrDefault(c => c.ConferenceId == kvp.Key);
                    kvp.Value.SetConnectedAppearance(cdtConnection?.Underlying as ICdtExtensionAppearanceModel);
                }

                // Connections for conferences not yet tracked get a new entry with only a
                // connected appearance; with no related appearances yet, no flags are updated.
                foreach (var c in cloudDialToneConnections.Where(c => c.ConferenceId != null))
                {
                    if (!_conferences.ContainsKey(c.ConferenceId))
                    {
                        var confInfo = new UnsupervisedConferenceInfo();
                        _conferences[c.ConferenceId] = confInfo;
                        confInfo.SetConnectedAppearance(c.Underlying as ICdtExtensionAppearanceModel);
                    }
                }
            }));
        }

        public IList<ICdtExtensionAppearanceModel> Get(string conferenceId, bool createWhenNotFound, bool getOriginal)
        {
            if (_dispatcherProvider.Dispatcher.CheckAccess())
            {
                // With getOriginal the live observable collection is returned, which must then be
                // used on the dispatcher thread; otherwise a snapshot list is copied. The result
                // is null when the id is unknown and createWhenNotFound is false.
                return getOriginal ? (IList<ICdtExtensionAppearanceModel>)GetTarget(conferenceId, createWhenNotFound) : GetTarget(conferenceId, createWhenNotFound)?.ToList();
            }
            IList<ICdtExtensionAppearanceModel> result = null;
            _dispatcherProvider.Dispatcher.Invoke(() => result = getOriginal ? (IList<ICdtExtensionAppearanceModel>)GetTarget(conferenceId, createWhenNotFound) : GetTarget(conferenceId, createWhenNotFound)?.ToList());
            return result;
        }

        private ObservableCollection<ICdtExtensionAppearanceModel> GetTarget(string conferenceId, bool createWhenNotFound)
        {
            // Throws when called off the dispatcher thread, since the dictionary has no other
            // guard.
            if( !_dispatcherProvider.Dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("must be called from dispatcher");
            }
            if (_conferences.TryGetValue(conferenceId, out var confInfo))
            {
                // The cast always succeeds because RelatedAppearances exposes the backing
                // ObservableCollection.
                return confInfo.RelatedAppearances as ObservableCollection<ICdtExtensionAppearanceModel>;
            }

            if (createWhenNotFound)
            {
                var newConfr = new UnsupervisedConferenceInfo();
                _conferences[conferenceId] = newConfr;
                return newConfr.RelatedAppearances as ObservableCollection<ICdtExtensionAppearanceModel>;
            }

            return null;
        }
    }

    public class UnsupervisedConferenceInfo
    {
        private readonly ObservableCollection<ICdtExtensionAppearanceModel> _relatedAppearances;

        /// <summary>
        /// Null when no connection currently matches this conference.
        /// </summary>
        public ICdtExtensionAppearanceModel ConnectedAppearance { get; private set; }

        public IEnumerable<ICdtExtensionAppearanceModel> RelatedAppearances => _relatedAppearances;

        public UnsupervisedConferenceInfo()
        {
            _relatedAppearances = new ObservableCollection<ICdtExtensionAppearanceModel>();
        }

        public void SetConnectedAppearance(ICdtExtensionAppearanceModel connectedAppearance)
        {
            // The flag is set for every related appearance except the connected one, e.g. with A
            // connected, A gets false and B and C get true. A null connection clears all flags,
            // and setting the same value again does nothing.
            if (ConnectedAppearance != connectedAppearance)
            {
                ConnectedAppearance = connectedAppearance;
                foreach (var relatedAppearance in RelatedAppearances)
                {
                    relatedAppearance.UpdateJoinedUnsupervisedViaOther(connectedAppearance != null && relatedAppearance != connectedAppearance, false);
                }
            }
        }

        public void AddRelated(ICdtExtensionAppearanceModel la)
        {
            // Does no duplicate check itself; the manager checks before calling.
            _relatedAppearances.Add(la);
            la.UpdateJoinedUnsupervisedViaOther(ConnectedAppearance != null && la != ConnectedAppearance, true);
        }

        public void DeleteRelated(ICdtExtensionAppearanceModel la)
        {
            _relatedAppearances.Remove(la);
            // Clears the appearance's flag even if it was not in the collection.
            la.UpdateJoinedUnsupervisedViaOther(false, true);
        }
    }
}
