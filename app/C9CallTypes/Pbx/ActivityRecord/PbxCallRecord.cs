/*
 * Call record whose record type is fixed to PbxActivityRecord.
 */
using DrameNix.Common.Models;

namespace C9CallTypes.Pbx.ActivityRecord
{
    public class PbxCallRecord : CallRecordBase
    {
        public override CallRecordType CallRecordType { get; } = CallRecordType.PbxActivityRecord;
    }
}
