/*
 * Common connection contract: call type, audio device, underlying data, ids and log output. It
 * adds queries that count or match connections by call-type array, id list or audio device. The
 * generic Match returns a requested IConnection subtype, and GetUsedDevices pairs each device with
 * a call type.
 */
using System.Collections.Generic;
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface IConnection : ILogInfo
    {
        CallType ConnectionType { get; }
        AudioDeviceTarget Device { get; set; }
        IConnectionUnderlying Underlying { get; }
        string Id { get; }
        string ArIdentifier { get; }

        int CountConnection(CallType[] connectionTypes);
        int CountConnection(CallType[] connectionTypes, IList<string> ids);
        int CountConnection(IList<string> ids, CallType connectionType, IList<AudioDeviceTarget> devices);
        IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetUsedDevices();
        IConnection Match(string id);
        T Match<T>(string id) where T : IConnection;
        IConnection Match(AudioDeviceTarget deviceTarget, CallType connectionType);
        IEnumerable<IConnection> Match(params CallType[] connectionType);

        bool IsBusyOnBusylight();
        bool IsActive { get; }
    }
}
