// Stands in for the record types of the IntelHexFormatReader package: the type byte of an Intel HEX record.
namespace IntelHexFormatReader.Model
{
    public enum RecordType
    {
        Data = 0x00,
        EndOfFile = 0x01,
        ExtendedSegmentAddress = 0x02,
        StartSegmentAddress = 0x03,
        ExtendedLinearAddress = 0x04,
        StartLinearAddress = 0x05
    }
}
