/*
 * Marks a call record as a Hoot record by overriding its type and adds no other fields.
 */
using DrameNix.Common.Models;

namespace C9CallTypes.Hoot.ActivityRecord
{
    public class HootCallRecord : CallRecordBase
    {
        public override CallRecordType CallRecordType => CallRecordType.Hoot;
    }
}
