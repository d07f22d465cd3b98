/*
 * Builds the three-byte request that removes one button from one page. RemoveRowButton sets the
 * header to the remove-buttons component code combined with the commit bit.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// Removes one button from a page. ToBytes gives ButtonRemoveByteSize (3) bytes: header, page,
    /// button.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RemoveButtonPacket
    {
        public byte Header;
        public byte PageNumber;
        public byte ButtonNumber;

        /// <summary>
        /// Both int arguments are cast to byte, so only 0 to 255 survive unchanged. In the default
        /// unchecked context, 256 becomes 0 and 300 becomes 44.
        /// </summary>
        public static RemoveButtonPacket RemoveRowButton(int pageNumber, int buttonNumber)
        {
            return new RemoveButtonPacket
            {
                Header = (byte)CloudHubSettings.DeviceComponent.COMPONENT_REMOVE_BUTTONS | UsbPacketBytes.CommitBit,
                PageNumber = (byte)pageNumber,
                ButtonNumber = (byte)buttonNumber
            };
        }

        public IEnumerable<byte> ToBytes()
        {
            yield return Header;
            yield return PageNumber;
            yield return ButtonNumber;
        }
    }
}
