// Stands in for the record of the IntelHexFormatReader package: one parsed line of an Intel HEX file.
using IntelHexFormatReader.Model;

namespace IntelHexFormatReader.Intel
{
    public class IntelHexRecord
    {
        public RecordType RecordType { get; set; }

        public int ByteCount { get; set; }

        /// <summary>
        /// The record's 16-bit address field.
        /// </summary>
        public int Address { get; set; }

        public byte[] Bytes { get; set; }
    }
}
