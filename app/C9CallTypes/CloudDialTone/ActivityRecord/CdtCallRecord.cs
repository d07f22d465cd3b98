/*
 * Call record whose CallRecordType is always the cloud dial tone type.
 */
using DrameNix.Common.Models;

namespace C9CallTypes.CloudDialTone.ActivityRecord
{
  public class CdtCallRecord : CallRecordBase
  {
    public override CallRecordType CallRecordType => CallRecordType.CloudDialTone;
  }
}
