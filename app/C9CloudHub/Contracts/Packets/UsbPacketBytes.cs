using System;
using System.Collections.Generic;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// Writes packet fields in the fixed widths the device reads. Text and icon fields are cut or
    /// zero-padded to their width (a null field is all zeros); colours go out as four bytes in the
    /// machine's byte order, as VolumeUsbPacket writes them.
    /// </summary>
    internal static class UsbPacketBytes
    {
        public const byte CommitBit = Constants.COMMIT_BIT;

        public static IEnumerable<byte> Field(byte[] value, int width)
        {
            for (var i = 0; i < width; i++)
            {
                yield return value != null && i < value.Length ? value[i] : (byte)0;
            }
        }

        public static IEnumerable<byte> Color(uint value)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
