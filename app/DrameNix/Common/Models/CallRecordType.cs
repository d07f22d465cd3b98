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
		PbxCallRecord,

		// The names under which CallRecordModule registers the call record services and the
		// strategies look them up; each stands for the type of the same role above, so that
		// registration and lookup give the same name.
		ShoutDown = Shoutdown,
		Pbx = Clicktocall,
		Hoot = LargeHoot,
		Cdt = CloudDialTone
	}
}
