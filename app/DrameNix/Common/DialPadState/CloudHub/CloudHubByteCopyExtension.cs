/*
 * Turns a string into a fixed-size, zero-terminated ASCII byte field. GetBytes picks which end of
 * a long string to keep, and CopyInto writes it while leaving the last byte alone.
 */
using System;
using System.Text;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public static class CloudHubByteCopyExtension
    {
        public static byte[] CopyInto(this byte[] target, byte[] source)
        {
            // Leaves the target's last byte untouched, which in a fresh GetBytes array is the zero
            // terminator. For example, an 8-byte target and a 10-byte source copy 7 bytes.
            var availableCopySize = target.Length - 1;
            Buffer.BlockCopy(source, 0, target, 0, Math.Min(source.Length, availableCopySize));
            return target;
        }

        public static byte[] GetBytes(this string value, int size, bool preserveLeft = true)
        {
            var fullPacket = new byte[size];

            // Need to fit a max length value into the packet, but keep in mind the packet will contain a \0 terminator
            byte[] labelPacketBytes;
            if (!preserveLeft && value != null && value.Length > (size - 1))
            {
                // Keeps the last size-1 characters: size 5 and "ABCDEFG" give offset 3 and "DEFG".
                var offset = value.Length - size + 1;
                var valueBuffer = value.Substring(offset, value.Length - offset);
                labelPacketBytes = Encoding.ASCII.GetBytes(valueBuffer);
            }
            else
            {
                labelPacketBytes = Encoding.ASCII.GetBytes(value ?? string.Empty);
            }

            return CopyInto(fullPacket, labelPacketBytes);
        }
    }
}
