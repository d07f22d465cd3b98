using System;
using System.Collections.Generic;

namespace C9UsbLibrary
{
    /// <summary>
    /// Splits one packet into the fixed-length reports of a link. The packet's first byte is its
    /// header; every report carries that header with the part number in bits 4 to 6, followed by
    /// the next slice of the rest of the packet, zero-filled to the report length. A link with a
    /// report id prefix keeps byte 0 of each report zero for the id. Example: on a 65-byte HID
    /// report (63 payload bytes) a 111-byte page packet with header 0x80 goes out as two reports
    /// with headers 0x80 and 0x90.
    /// </summary>
    public static class UsbPacketFramer
    {
        private const int FragmentShift = 4;
        private const int FragmentMask = 0x7;

        public static IList<byte[]> CreateFragments(byte[] data, int packetLength, bool hasReportIdPrefix)
        {
            if (data == null || data.Length == 0)
            {
                throw new ArgumentException("A packet needs at least its header byte.", nameof(data));
            }

            var headerIndex = hasReportIdPrefix ? 1 : 0;
            var payloadLength = packetLength - headerIndex - 1;
            if (payloadLength <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(packetLength), packetLength, "The report length leaves no room for data.");
            }

            var fragments = new List<byte[]>();
            var part = 0;
            var index = 1;
            do
            {
                if (part > FragmentMask)
                {
                    throw new ArgumentException($"A packet of {data.Length} bytes needs more than {FragmentMask + 1} reports of {packetLength} bytes.", nameof(data));
                }

                var fragment = new byte[packetLength];
                fragment[headerIndex] = (byte)(data[0] | (part << FragmentShift));
                var count = Math.Min(payloadLength, data.Length - index);
                Buffer.BlockCopy(data, index, fragment, headerIndex + 1, count);
                fragments.Add(fragment);

                index += count;
                part++;
            }
            while (index < data.Length);

            return fragments;
        }
    }
}
