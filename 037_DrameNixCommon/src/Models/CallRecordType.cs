namespace DrameNix.Common.Models
{
	/// <summary>
	/// Call type under which a recording is reported; Undefined is the default value.
	/// </summary>
	public enum CallRecordType
	{
		Undefined,
		Clicktocall,
		Ringdown,
		Shoutdown,
		LargeHoot,
		Intercom,
		CloudDialTone,

		// Members below are added from the callers.
		PbxActivityRecord,
		PbxCallRecord
	}
}
