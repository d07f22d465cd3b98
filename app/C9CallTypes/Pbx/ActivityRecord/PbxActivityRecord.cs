/*
 * Activity record for PBX calls that adds start, stop and user-number fields and always includes
 * UcId when the record is serialized.
 */
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;

namespace C9CallTypes.Pbx.ActivityRecord
{
    public class PbxActivityRecord : ActivityRecordBase
    {
        #region Properties

        public override bool ShouldSerializeUcId()
        { return true; }

        public string StartAction { get; set; }
        public string StopAction { get; set; }
        public string UserNumber { get; set; }

        #endregion 

    }
}
