/*
 * Carries the state of completing a conference or transfer between two CDT legs. This covers both
 * leg connections and models, SFU socket details, the conference id and mode, and whether the
 * socket step succeeded. The connection to release is carried too.
 */
#region

using System.Collections.Generic;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;

#endregion

namespace C9CallTypes.CloudDialTone.Connection
{
	public class CdtCompleteConferenceTransferRequest : CdtConferenceRequestBase, ISfuRequest
	{
		public CdtCompleteConferenceTransferRequest()
		{
			// Starts with an empty map so socket entries can be added without a null check,
			// although the setter can replace it.
			SfuSocketIds = new Dictionary<string, SfuInfo>();
		}

		public ICdtExtensionAppearanceModel LegTwoModel { get; set; }
		
		public Dictionary<string, SfuInfo> SfuSocketIds { get; set; }

		public ICloudDialToneConnection LegOneConnection { get; set; }

		public ICloudDialToneConnection LegTwoConnection { get; set; }

		public string ConferenceId { get; set; }

		public SfuMode SfuMode { get; set; }

		public bool SocketResultSucceed { get; set; }

		public string SocketResultFailureReason { get; set; }

		public IConnection ConnectionToRelease { get; set; }
	}
}
