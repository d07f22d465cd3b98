/*
 * Keeps the dial pad's top-level connections in one list and acts as their factory. Each Create
 * method builds a connection of one call type, adds it to the list and returns it. The Append
 * methods build a child and attach it to a given parent without touching the list. Lookups and
 * counts walk the top-level list and hand each entry to its own Match or CountConnection.
 * RemoveActiveConnections and MatchConferenceConnections are lazy iterators, so their work happens
 * only as the caller enumerates them.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Group.Connection;
using C9CallTypes.Hoot.Connection;
using C9CallTypes.Hoot.Contracts;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.RingDown.Connection;
using C9CallTypes.RingDown.Contracts;
using C9CallTypes.ShoutDown.Connection;
using C9CallTypes.ShoutDown.Contracts;
using C9CallTypes.TvAudio.Contracts;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.DialPadState
{
    public class ConnectionStore : IConnectionStore
    {
        /// <summary>
        /// Holds only top-level connections, in insertion order. The Match overloads return the
        /// first hit in this order, and children live inside their parents rather than here.
        /// </summary>
        private readonly IList<IConnection> _connections = new List<IConnection>();

        /// <summary>
        ///     Used to add a new Shout Down Connection to an existing Parent Connection
        /// </summary>
        public IShoutDownConnection AppendShoutDownConnection(AudioDeviceTarget deviceTarget, IButtonDialPadItem item,
            IParentConnection parent)
        {
            // The new connection is not added to _connections, so it can be reached only through
            // parent.
            var newConn = new ShoutDownConnection(item, deviceTarget);
            parent.Add(newConn);
            return newConn;
        }

        public ICloudDialToneConnection AppendCdtConnection(AudioDeviceTarget deviceTarget,
            IConnectionUnderlying item, IParentConnection parent, CloudDialToneInvokeMode mode)
        {
            var newConn = new CloudDialToneConnection(item, deviceTarget, mode);
            parent.Add(newConn);
            return newConn;
        }

        public ICloudDialToneBoxOnConnection AppendBoxOnConnection(AudioDeviceTarget targetDevice,
            IConnectionUnderlying underlying, IParentConnection parentConnection)
        {
            // Box on connections appended under a parent always use the Box mode.
            // CreateCloudDialToneBoxOnConnection takes a caller-chosen mode and registers a
            // top-level connection instead.
            var newConn = new CloudDialToneBoxOnConnection(underlying, targetDevice,
                CloudDialToneBoxedOnInvokeMode.Box);
            parentConnection.Add(newConn);
            return newConn;
        }

        public void AssignUnsupervisedConferenceId(ICloudDialToneConnection connection, string conferenceId)
        {
            connection.AssignUnsupervisedConferenceId(conferenceId);
        }

        public void Clear()
        {
            _connections.Clear();
        }

        public T CreateConnection<T>(AudioDeviceTarget deviceTarget, IConnectionUnderlying item,
            InvokeMode connectionMode) where T : IConnection
        {
            IConnection connection;
            // Only group broadcast items are accepted. Any other call type throws before anything
            // is added, so the store is unchanged.
            if (item.CallType == CallType.GroupBroadcast)
                connection = new GroupConnection(item, deviceTarget);
            else
                throw new ArgumentOutOfRangeException();
            _connections.Add(connection);
            // The cast throws if T is not a type GroupConnection implements, and by then the
            // connection is already in the list.
            return (T)connection;
        }

        public IShoutDownConnection CreateShoutDownConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item,
            CompositeInvokeMode connectionMode)
        {
            var shoutDownConnection = new ShoutDownConnection(item, deviceTarget, connectionMode);
            _connections.Add(shoutDownConnection);
            return shoutDownConnection;
        }

        public IRingDownConnection CreateRingDownConnection(AudioDeviceTarget deviceTarget,
            IConnectionUnderlying item, RingDownInvokeMode connectionMode)
        {
            var ringdownConnection = new RingDownConnection(item, deviceTarget, connectionMode);
            _connections.Add(ringdownConnection);
            return ringdownConnection;
        }

        public IIntercomConnection CreateIntercomConnection(AudioDeviceTarget deviceTarget,
            IConnectionUnderlying item, IntercomMode intercomMode)
        {
            var intercomConnection = new IntercomConnection(item, deviceTarget, intercomMode);
            _connections.Add(intercomConnection);
            return intercomConnection;
        }

        public IPbxConnection CreatePbxConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item,
            PbxInvokeMode connectionMode)
        {
            var pbxConnection = new PbxConnection(item, deviceTarget, connectionMode);
            _connections.Add(pbxConnection);
            return pbxConnection;
        }

        public ICloudDialToneConnection CreateCloudDialToneConnection(AudioDeviceTarget deviceTarget,
            IConnectionUnderlying item, CloudDialToneInvokeMode connectionMode)
        {
            var pbxConnection = new CloudDialToneConnection(item, deviceTarget, connectionMode);
            _connections.Add(pbxConnection);
            return pbxConnection;
        }

        public CloudDialToneConnection CreateCloudDialToneUnsupervisedConferenceConnection(
            AudioDeviceTarget deviceTarget, IConnectionUnderlying item, CloudDialToneInvokeMode connectionMode,
            string conferenceId)
        {
            // The connection is created with isSfu set to true and an empty socket id.
            // CreateCloudDialToneUnsupervisedConnection uses the same arguments and differs only
            // in returning the interface type.
            var conn = new CloudDialToneConnection(item, deviceTarget, connectionMode, conferenceId, true, string.Empty);
            _connections.Add(conn);
            return conn;
        }

        public IHootConnection CreateHootConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item,
            CompositeInvokeMode connectionMode)
        {
            var hoot = new HootConnection(item, deviceTarget, connectionMode);
            _connections.Add(hoot);
            return hoot;
        }

        public ITvAudioConnection CreateTVAudioConnection(AudioDeviceTarget deviceTarget, IConnectionUnderlying item,
            CompositeInvokeMode connectionMode)
        {
            var hoot = new TvAudioConnection(item, deviceTarget, connectionMode);
            _connections.Add(hoot);
            return hoot;
        }

        public ICloudDialToneBoxOnConnection CreateCloudDialToneBoxOnConnection(AudioDeviceTarget deviceTarget,
            IConnectionUnderlying item, CloudDialToneBoxedOnInvokeMode connectionMode)
        {
            var hoot = new CloudDialToneBoxOnConnection(item, deviceTarget, connectionMode);
            _connections.Add(hoot);
            return hoot;
        }

        public ICloudDialToneConnection CreateCloudDialToneUnsupervisedConnection(AudioDeviceTarget deviceTarget,
            IConnectionUnderlying item, CloudDialToneInvokeMode connectionMode, string conferenceId)
        {
            var sfuConnection = new CloudDialToneConnection(item, deviceTarget, connectionMode, conferenceId, true,
                string.Empty);
            _connections.Add(sfuConnection);
            return sfuConnection;
        }

        public ICloudDialToneConnection CreateFrom(ICloudDialToneConnection oldConnection, AudioDeviceTarget device,
            CloudDialToneInvokeMode mode)
        {
            // Builds a new top-level connection on the new device and mode that keeps the old
            // one's underlying item, conference id, isSfu flag and socket id. oldConnection stays
            // in the store unchanged.
            var conn = CreateCloudDialToneConnection(device, oldConnection.Underlying, mode,
                oldConnection.ConferenceId, oldConnection.IsSfu, oldConnection.SocketId);

            // Only children that are CloudDialToneConnection are copied, each onto the same device
            // and mode as the new parent. Other child types and any grandchildren are not carried
            // over.
            foreach (var child in oldConnection.Children.OfType<CloudDialToneConnection>())
                conn.Add(new CloudDialToneConnection(child.Underlying, device, mode, child.ConferenceId, child.IsSfu,
                    child.SocketId));
            return conn;
        }

        public IEnumerable<IConnection> FindTopLevelOnly(AudioDeviceTarget? deviceTarget, CallType connectionType)
        {
            // A null deviceTarget matches connections on any device. Otherwise both call type and
            // device must match. Only top-level entries are scanned.
            foreach (var c in _connections)
                if (deviceTarget == null)
                {
                    if (c.ConnectionType == connectionType)
                        yield return c;
                }
                else if (c.ConnectionType == connectionType && c.Device == deviceTarget)
                {
                    yield return c;
                }
        }

        public IList<IConnection> GetAllConnections()
        {
            // Returns a copy, so callers may add or remove connections while iterating the result.
            return _connections.ToList();
        }

        public ICloudDialToneConnection GetCloudDialToneLeg1()
        {
            // Returns the first top-level connection in either Leg1 or Leg2 mode, in insertion
            // order, or null if there is none.
            return _connections
                .OfType<CloudDialToneConnection>()
                .FirstOrDefault(c =>
                    c.InvokeMode == CloudDialToneInvokeMode.Leg1 || c.InvokeMode == CloudDialToneInvokeMode.Leg2);
        }

        public int GetNumberOfConnections(params CallType[] callTypes)
        {
            // Each top-level connection counts itself and its contents through CountConnection,
            // and the results are summed. An empty store gives 0.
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

        public IConnection Match(string id)
        {
            foreach (var connection in _connections)
            {
                var match = connection.Match(id);

                // The first non-null result wins, so when several connections match the id, the
                // one added earliest is returned.
                if (match != null)
                    return match;
            }

            return null;
        }

        public T Match<T>(string id) where T : IConnection
        {
            foreach (var connection in _connections)
            {
                var match = connection.Match<T>(id);

                if (match != null)
                    return match;
            }

            // default(T) is null for reference types and signals that no connection matched.
            return default;
        }

        public IEnumerable<ICloudDialToneConnection> MatchConferenceConnections(string confId)
        {
            // A null or empty id yields nothing, so connections without a conference id can never
            // be selected this way.
            if (string.IsNullOrEmpty(confId))
                yield break;

            // The list is copied with ToList when enumeration starts, and ids are compared
            // ignoring case, so "ABC" and "abc" select the same connections.
            foreach (var conn in _connections.OfType<CloudDialToneConnection>().Where(c => !string.IsNullOrEmpty(c.ConferenceId)).ToList())
                if (string.Equals(conn.ConferenceId, confId, StringComparison.InvariantCultureIgnoreCase))
                    yield return conn;
        }

        public bool RemoveConnection(IConnection connection)
        {
            // Only top-level entries can be removed here. A child held by a parent is not in the
            // list, so the call returns false for it.
            return _connections.Remove(connection);
        }

        public void AssignConfTransferRequest(ICloudDialToneConnection connection, ICdtRequest request)
        {
            // A null connection is ignored here, while the other Assign and Clear methods call
            // straight through to the connection.
            if (connection != null)
                connection.AssignConfTransferRequest(request);
        }

        public void AssignSfuInfo(ICloudDialToneConnection connection, string conferenceId, string socketId)
        {
            connection.AssignSfuInfo(conferenceId, socketId);
        }

        public void ClearSfuInfo(ICloudDialToneConnection connection)
        {
            connection.ClearSfuInfo();
        }

        public IEnumerable<IConnection> RemoveActiveConnections(AudioDeviceTarget? deviceTarget, params CallType[] callTypes)
        {
            // Nothing is removed until the caller enumerates, and if the caller stops early only
            // the entries already yielded are removed. The ToList copy lets the loop remove from
            // _connections while iterating. An empty callTypes array matches every type. Unlike
            // FindTopLevelOnly, deviceTarget is compared directly, so null does not match every
            // device.
            foreach (var c in _connections
                         .Where(c => c.IsActive &&
                                     (callTypes.Contains(c.ConnectionType) || callTypes.Length == 0)
                                     && c.Device == deviceTarget)
                         .ToList())
            {
                _connections.Remove(c);
                yield return c;
            }
        }

        public IEnumerable<IConnection> Match(CallType connectionType)
        {
            // Flattens each top-level connection's Match results for the call type into one
            // sequence, evaluated against the live list when enumerated.
            return _connections.SelectMany(c => c.Match(connectionType));
        }

        public IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetAllUsedDevices()
        {
            // Only active connections contribute their device and call type pairs. Distinct drops
            // a pair only when both parts repeat, so one device can appear once per call type.
            return _connections
                .Where(c => c.IsActive)
                .SelectMany(c => c.GetUsedDevices())
                .Distinct();
        }

        /// <summary>
        /// Used by CreateFrom to set the conference id, isSfu flag and socket id explicitly. Like
        /// the public Create methods, it registers the result as a top-level connection.
        /// </summary>
        private CloudDialToneConnection CreateCloudDialToneConnection(AudioDeviceTarget deviceTarget,
            IConnectionUnderlying item, CloudDialToneInvokeMode connectionMode, string conferenceId, bool isSfu, string socketId)
        {
            var pbxConnection = new CloudDialToneConnection(item, deviceTarget, connectionMode, conferenceId, isSfu, socketId);
            _connections.Add(pbxConnection);
            return pbxConnection;
        }
    }
}
