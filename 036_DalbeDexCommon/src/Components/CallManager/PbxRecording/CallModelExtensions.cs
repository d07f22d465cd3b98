/*
 * Formats a call's recording file name and a one-line log summary; a null call gives an empty file
 * name.
 */
namespace DalbeDex.Common.Components.CallManager.PbxRecording
{
	internal static class CallModelExtensions
	{
		public static string GetFileName(this CallModel callModel, string userName)
		{
			if (callModel == null) 
				return string.Empty;

			// The remainder keeps the last eight digits of the tick count; remainder 12345678,
			// VcName v, user u and counter 2 give v-u-12345678-2.c9w.
			var screenedTimeTicks = callModel.CallStartTime.Ticks % 100000000L;
			return string.Format("{0}-{1}-{2}-{3}{4}", callModel.VcName, userName, screenedTimeTicks, callModel.CallRecFileCounter, ".c9w");
		}

        public static string ToLog(this CallModel callModel)
        {
            return "ucID=" + callModel.UcId + ", extension=" + callModel.Extension + ", toNumber=" + callModel.ConnectedNumber;
        }
    }
}
