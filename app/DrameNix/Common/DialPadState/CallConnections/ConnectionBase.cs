// Stands in for ConnectionBase, which no part holds: the single connection that the connection
// classes build on. A connection counts and matches itself by the call type and id of its
// underlying item and the device it is on; subclasses narrow this by their invoke mode.
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public abstract class ConnectionBase : IConnection
    {
        protected ConnectionBase(IConnectionUnderlying underlying, AudioDeviceTarget device)
        {
            Underlying = underlying;
            Device = device;
        }

        public virtual CallType ConnectionType => Underlying.CallType;

        public AudioDeviceTarget Device { get; set; }

        public IConnectionUnderlying Underlying { get; }

        public string Id => Underlying.C9RefNum;

        /// <summary>
        /// The activity record names a connection by its underlying item's reference, as Id does.
        /// </summary>
        public string ArIdentifier => Underlying.C9RefNum;

        public virtual bool IsActive => true;

        public virtual int CountConnection(CallType[] connectionTypes)
        {
            return connectionTypes.Contains(ConnectionType) ? 1 : 0;
        }

        public virtual int CountConnection(CallType[] connectionTypes, IList<string> ids)
        {
            return connectionTypes.Contains(ConnectionType) && !ids.Contains(Id) ? 1 : 0;
        }

        public virtual int CountConnection(IList<string> ids, CallType connectionType, IList<AudioDeviceTarget> devices)
        {
            return connectionType == ConnectionType && !ids.Contains(Id) && devices.Contains(Device) ? 1 : 0;
        }

        public virtual IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetUsedDevices()
        {
            yield return new KeyValuePair<AudioDeviceTarget, CallType>(Device, ConnectionType);
        }

        public virtual IConnection Match(string id)
        {
            return Id == id ? this : null;
        }

        public virtual T Match<T>(string id) where T : IConnection
        {
            return Id == id && this is T connection ? connection : default(T);
        }

        public virtual IConnection Match(AudioDeviceTarget deviceTarget, CallType connectionType)
        {
            return Device == deviceTarget && ConnectionType == connectionType ? this : null;
        }

        public virtual IEnumerable<IConnection> Match(params CallType[] connectionTypes)
        {
            if (connectionTypes.Contains(ConnectionType))
            {
                yield return this;
            }
        }

        public virtual bool IsBusyOnBusylight()
        {
            return IsActive;
        }

        public virtual string GenerateLog(string identifier)
        {
            return $"CallType: {ConnectionType}. Device: {Device}. C9Ref: {Id}";
        }
    }
}
