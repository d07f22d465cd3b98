using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// The payload of a report from the unit. A report starts with a report byte and the header
    /// (component) byte; from the third byte on it carries the pressed or released key codes,
    /// zero-filled, and a status report carries its event code in that third byte.
    /// </summary>
    public class DataReceivedKeysPacket
    {
        public DataReceivedKeysPacket(byte[] data)
        {
            StatusEvent = data[2];
            Keys = data.Skip(2).Where(b => b != 0).Select(b => (uint)b).ToList();
        }

        public IList<uint> Keys { get; }
        public uint StatusEvent { get; }
    }
}
