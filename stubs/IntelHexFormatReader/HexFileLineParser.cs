// Stands in for the line parser of the IntelHexFormatReader package, with only what the parts call.
using System;
using System.Globalization;
using System.IO;
using IntelHexFormatReader.Intel;
using IntelHexFormatReader.Model;

namespace IntelHexFormatReader
{
    public static class HexFileLineParser
    {
        /// <summary>
        /// Parses ":LLAAAATT[DD...]CC": byte count, 16-bit address, record type, data and a
        /// checksum that brings the sum of all the record's bytes to zero. Throws IOException for a
        /// line that is not such a record.
        /// </summary>
        public static IntelHexRecord ParseLine(string line)
        {
            if (line == null || line.Length < 11 || line[0] != ':' || line.Length % 2 == 0)
            {
                throw new IOException($"Not an Intel HEX record: '{line}'");
            }

            var bytes = new byte[(line.Length - 1) / 2];
            byte sum = 0;
            for (var i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(line.AsSpan(1 + 2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    throw new IOException($"Not an Intel HEX record: '{line}'");
                }

                sum += bytes[i];
            }

            int byteCount = bytes[0];
            if (bytes.Length != byteCount + 5)
            {
                throw new IOException($"Intel HEX record length does not match its byte count: '{line}'");
            }

            if (sum != 0)
            {
                throw new IOException($"Intel HEX record checksum is wrong: '{line}'");
            }

            var recordType = (RecordType)bytes[3];
            int expectedCount = recordType switch
            {
                RecordType.Data => byteCount,
                RecordType.EndOfFile => 0,
                RecordType.ExtendedSegmentAddress => 2,
                RecordType.StartSegmentAddress => 4,
                RecordType.ExtendedLinearAddress => 2,
                RecordType.StartLinearAddress => 4,
                _ => throw new IOException($"Unknown Intel HEX record type {bytes[3]:X2}: '{line}'")
            };
            if (byteCount != expectedCount)
            {
                throw new IOException($"Intel HEX record of type {recordType} has {byteCount} data bytes: '{line}'");
            }

            var data = new byte[byteCount];
            Array.Copy(bytes, 4, data, 0, byteCount);
            return new IntelHexRecord
            {
                ByteCount = byteCount,
                Address = (bytes[1] << 8) | bytes[2],
                RecordType = recordType,
                Bytes = data
            };
        }
    }
}
