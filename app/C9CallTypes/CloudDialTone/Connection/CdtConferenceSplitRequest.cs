/*
 * Conference request for splitting a conference, with the conference id, the second leg model and
 * a per-socket SFU info map.
 */
#region

using System.Collections.Generic;
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;

#endregion

namespace C9CallTypes.CloudDialTone.Connection
{
	public class CdtConferenceSplitRequest : CdtConferenceRequestBase, ISfuRequest
	{
		public CdtConferenceSplitRequest()
		{
			SfuSocketIds = new Dictionary<string, SfuInfo>();
		}

		/// <summary>
		/// Get-only and created in the constructor, so the map is never null and can only be filled
		/// in place.
		/// </summary>
		public Dictionary<string, SfuInfo> SfuSocketIds { get; }

		public string ConferenceId { get; set; }
		
		public ICdtExtensionAppearanceModel LegTwoModel { get; set; }
	}
}
