/*
 * PBX call record typed as Clicktocall, plus a PBX activity record whose ShouldSerializeUcId
 * override makes Json.NET always write UcId, alongside start/stop actions and user number.
 */
namespace DrameNix.Common.Models
{
    public class PbxCallRecord : CallRecordBase
    {
        public override CallRecordType CallRecordType => CallRecordType.Clicktocall;
    }

    public class PbxActivityRecord : ActivityRecordBase
    {
        public override bool ShouldSerializeUcId()
        {
            return true;
        }

        public string StartAction { get; set; }

        public string StopAction { get; set; }

        public string UserNumber { get; set; }
    }
}
