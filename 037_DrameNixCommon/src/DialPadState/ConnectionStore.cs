/*
 * Keeps the dial pad's top-level call connections in one list and acts as both factory and lookup
 * for them. Each Create method builds one kind of connection, stores it at top level and returns
 * it. The Append methods instead build a child and hand it to a parent connection, so it is
 * reached only through that parent. Lookups, counts and removal walk the top-level list in
 * insertion order and leave deeper matching to each connection's own Match and CountConnection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.DialPadState
{
    public class ConnectionStore : IConnectionStore
    {
        /// <summary>
        /// Adds the new shout-down child to parent only. It never enters the top-level list, so
        /// FindTopLevelOnly and RemoveConnection do not see it directly.
        /// </summary>
        public ShoutDownConnection AppendShoutDownConnection(AudioDeviceTarget deviceTarget, IButtonDialPadItem item, IParentConnection parent)
        {
            var speedConnection = new ShoutDownConnection(item, deviceTarget);
            parent.Add(speedConnection);
            return speedConnection;
        }

        public CloudDialToneConnection AppendCdtConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item, IParentConnection parent,
            CloudDialToneInvokeMode mode)
        {
            var speedConnection = new CloudDialToneConnection(item, deviceTarget, mode);
            parent.Add(speedConnection);
            return speedConnection;
        }

        /// <summary>
        /// Works like AppendCdtConnection, but always uses the Connect box-on mode and takes a
        /// GroupConnection as parent.
        /// </summary>
        public CloudDialToneBoxOnConnection AppendBoxOnConnection(AudioDeviceTarget targetDevice, IConnectionUnderlying underlying, GroupConnection parentConnection)
        {
            var b = new CloudDialToneBoxOnConnection(underlying, targetDevice, CloudDialToneBoxedOnInvokeMode.Connect);
            parentConnection.Add(b);
            return b;
        }

        public void AssignUnsupervisedConferenceId(CloudDialToneConnection connection, string conferenceId)
        {
            connection.AssignUnsupervisedConferenceId(conferenceId);
        }

        /// <summary>
        /// Drops only the store's references to its top-level connections. Nothing is called on the
        /// connections themselves.
        /// </summary>
        public void Clear()
        {
            _connections.Clear();
        }

        /// <summary>
        /// Only the Group call type is supported and builds a GroupConnection. Every other CallType
        /// throws ArgumentOutOfRangeException before anything is stored. The cast to T runs after
        /// the connection has been stored, so T must be a type a GroupConnection converts to.
        /// </summary>
        public T CreateConnection<T>(AudioDeviceTarget deviceTarget, IConnectionUnderlying item, InvokeMode connectionMode) where T : IConnection
        {
            IConnection connection;
            switch (item.CallType)
            {
                case CallType.Group:
                    connection = new GroupConnection(item, deviceTarget);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            _connections.Add(connection);
            return (T) connection;
        }

        public ShoutDownConnection CreateShoutDownConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item, CompositeInvokeMode connectionMode)
        {
            var connection = new ShoutDownConnection(item, deviceTarget, connectionMode);
            _connections.Add(connection);
            return connection;
        }

        public RingDownConnection CreateRingDownConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item, RingDownInvokeMode connectionMode)
        {
            var connection = new RingDownConnection(item, deviceTarget, connectionMode);
            _connections.Add(connection);
            return connection;
        }

        public IntercomConnection CreateIntercomConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item,
            IntercomMode intercomMode)
        {
            var connection = new IntercomConnection(item, deviceTarget, intercomMode);
            _connections.Add(connection);
            return connection;
        }

        public PbxConnection CreatePbxConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item, PbxInvokeMode connectionMode)
        {
            var connection = new PbxConnection(item, deviceTarget, connectionMode);
            _connections.Add(connection);
            return connection;
        }

        public CloudDialToneConnection CreateCloudDialToneConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item, CloudDialToneInvokeMode connectionMode)
        {
            var connection = new CloudDialToneConnection(item, deviceTarget, connectionMode);
            _connections.Add(connection);
            return connection;
        }

        /// <summary>
        /// Passes true for isSfu and an empty socket id, as
        /// CreateCloudDialToneUnsupervisedConnection does.
        /// </summary>
        public CloudDialToneConnection CreateCloudDialToneUnsupervisedConferenceConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item, CloudDialToneInvokeMode connectionMode, string conferenceId)
        {
            var connection = new CloudDialToneConnection(item, deviceTarget, connectionMode, conferenceId, true, string.Empty);
            _connections.Add(connection);
            return connection;
        }

        public HootConnection CreateHootConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item, CompositeInvokeMode connectionMode)
        {
            var connection = new HootConnection(item, deviceTarget, connectionMode);
            _connections.Add(connection);
            return connection;
        }

        public TvAudioConnection CreateTVAudioConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item, CompositeInvokeMode connectionMode)
        {
            var connection = new TvAudioConnection(item, deviceTarget, connectionMode);
            _connections.Add(connection);
            return connection;
        }

        public CloudDialToneBoxOnConnection CreateCloudDialToneBoxOnConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item,
            CloudDialToneBoxedOnInvokeMode connectionMode)
        {
            var connection = new CloudDialToneBoxOnConnection(item, deviceTarget, connectionMode);
            _connections.Add(connection);
            return connection;
        }

        public CloudDialToneConnection CreateCloudDialToneUnsupervisedConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item,
            CloudDialToneInvokeMode connectionMode, string conferenceId)
        {
            var connection = new CloudDialToneConnection(item, deviceTarget, connectionMode, conferenceId, true, string.Empty);
            _connections.Add(connection);
            return connection;
        }

        /// <summary>
        /// Copies a cloud dial tone connection onto another device and mode. The new parent is
        /// stored at top level with the old underlying, conference id, SFU flag and socket id, and
        /// each CloudDialToneConnection child is rebuilt the same way under it. Children of other
        /// types are not copied, and oldConnection stays in the store.
        /// </summary>
        public CloudDialToneConnection CreateFrom(CloudDialToneConnection oldConnection, AudioDeviceTarget device,
            CloudDialToneInvokeMode mode)
        {
            var cloudDialToneConnection = CreateCloudDialToneConnection(device, oldConnection.Underlying, mode,
                oldConnection.ConferenceId, oldConnection.IsSfu, oldConnection.SocketId);
            foreach (var child in oldConnection.Children.OfType<CloudDialToneConnection>())
            {
                cloudDialToneConnection.Add(new CloudDialToneConnection(child.Underlying, device, mode, child.ConferenceId, child.IsSfu, child.SocketId));
            }
            return cloudDialToneConnection;
        }

        /// <summary>
        /// Checks only the top-level list, not children. A null deviceTarget matches connections of
        /// connectionType on any device; otherwise the device must match as well. Results are
        /// yielded lazily, so changing the store during enumeration makes the list enumerator
        /// throw.
        /// </summary>
        public IEnumerable<IConnection> FindTopLevelOnly(AudioDeviceTarget? deviceTarget, CallType connectionType)
        {
            foreach (var connection in _connections)
            {
                if (deviceTarget == null)
                {
                    if (connection.ConnectionType == connectionType)
                    {
                        yield return connection;
                    }
                }
                else
                {
                    if (connection.ConnectionType == connectionType && connection.Device == deviceTarget.Value)
                    {
                        yield return connection;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy, so callers can change the returned list without touching the store.
        /// </summary>
        public IList<IConnection> GetAllConnections()
        {
            return _connections.ToList();
        }

        /// <summary>
        /// Returns the first top-level cloud dial tone connection held for a conference or a
        /// transfer, or null if there is none.
        /// </summary>
        public CloudDialToneConnection GetCloudDialToneLeg1()
        {
            return _connections.OfType<CloudDialToneConnection>().FirstOrDefault(c =>
                c.InvokeMode == CloudDialToneInvokeMode.ConferenceHold
                || c.InvokeMode == CloudDialToneInvokeMode.TransferHold);
        }

        /// <summary>
        /// Sums each top-level connection's own CountConnection result for the given types. An
        /// empty store gives 0.
        /// </summary>
        public int GetNumberOfConnections(params CallType[] callTypes)
        {
            return _connections.Sum(c => c.CountConnection(callTypes));
        }

        public int GetNumberOfConnections(IList<string> ids, params CallType[] callTypes)
        {
            return _connections.Sum(c => c.CountConnection(callTypes, ids));
        }

        public int GetNumberOfConnections(IList<string> ids, CallType callType, IList<AudioDeviceTarget> devices)
        {
            return _connections.Sum(c => c.CountConnection(ids, callType, devices));
        }

        /// <summary>
        /// Asks each top-level connection in insertion order and returns the first non-null match,
        /// or null if none matches.
        /// </summary>
        public IConnection Match(string id)
        {
            foreach (var connection in _connections)
            {
                var value = connection.Match(id);

                if (value != null)
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the same search typed as T. With no match it returns default(T), which is null for
        /// reference types.
        /// </summary>
        public T Match<T>(string id) where T : IConnection
        {
            foreach (var connection in _connections)
            {
                var value = connection.Match<T>(id);

                if (value != null)
                {
                    return value;
                }
            }

            return default(T);
        }

        /// <summary>
        /// A null or empty confId yields nothing. Otherwise the top-level cloud dial tone
        /// connections that have a conference id are snapshotted and compared with confId ignoring
        /// case, so "ABC" matches "abc".
        /// </summary>
        public IEnumerable<CloudDialToneConnection> MatchConferenceConnections(string confId)
        {
            if (string.IsNullOrEmpty(confId))
            {
                yield break;
            }

            var lst = _connections.OfType<CloudDialToneConnection>().Where(c => !string.IsNullOrEmpty(c.ConferenceId)).ToList();
            foreach (var c in lst)
            {
                if (string.Equals(c.ConferenceId, confId, StringComparison.InvariantCultureIgnoreCase))
                {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// Removes only a top-level entry and returns false for a connection not held in the
        /// top-level list.
        /// </summary>
        public bool RemoveConnection(IConnection connection)
        {
            return _connections.Remove(connection);
        }

        /// <summary>
        /// A null connection is ignored here, unlike in AssignSfuInfo and ClearSfuInfo, which call
        /// the connection directly.
        /// </summary>
        public void AssignConfTransferRequest(CloudDialToneConnection connection, ICdtRequest request)
        {
            connection?.AssignConfTransferRequest(request);
        }

        public void AssignSfuInfo(CloudDialToneConnection connection, string conferenceId, string socketId)
        {
            connection.AssignSfuInfo(conferenceId, socketId);
        }

        public void ClearSfuInfo(CloudDialToneConnection connection)
        {
            connection.ClearSfuInfo();
        }

        /// <summary>
        /// Matches active top-level connections on deviceTarget whose type is in callTypes, or of
        /// any type when callTypes is empty. A null deviceTarget is not a wildcard here; it is
        /// compared with each Device as is. The matches are copied to a list first so removal does
        /// not disturb the enumeration. Because this is an iterator, nothing is removed until the
        /// caller enumerates, and each connection leaves the store as it is yielded.
        /// </summary>
        public IEnumerable<IConnection> RemoveActiveConnections(AudioDeviceTarget? deviceTarget, params CallType[] callTypes)
        {
            foreach (var connection in _connections.Where(
                c => c.IsActive
                && (callTypes.Contains(c.ConnectionType) || callTypes.Length == 0)
                && c.Device == deviceTarget)
                .ToList()
                )
            {
                _connections.Remove(connection);
                yield return connection;
            }
        }

        public IEnumerable<IConnection> Match(CallType connectionType)
        {
            return _connections.SelectMany(c=> c.Match(connectionType));
        }

        /// <summary>
        /// Only active top-level connections contribute. Distinct drops repeated device and call
        /// type pairs, since KeyValuePair equality compares both key and value.
        /// </summary>
        public IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetAllUsedDevices()
        {
            return _connections.Where(c=>c.IsActive).SelectMany(c => c.GetUsedDevices()).Distinct();
        }

        /// <summary>
        /// Holds top-level connections in creation order. Children added through the Append methods
        /// live in their parents, not here.
        /// </summary>
        private readonly IList<IConnection> _connections = new List<IConnection>();

        /// <summary>
        /// Used by CreateFrom to store a top-level cloud dial tone connection that carries an
        /// existing conference id, SFU flag and socket id.
        /// </summary>
        private CloudDialToneConnection CreateCloudDialToneConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item,
            CloudDialToneInvokeMode connectionMode, string conferenceId, bool isSfu, string socketId)
        {
            var connection = new CloudDialToneConnection(item, deviceTarget, connectionMode, conferenceId, isSfu, socketId);
            _connections.Add(connection);
            return connection;
        }
    }
}
