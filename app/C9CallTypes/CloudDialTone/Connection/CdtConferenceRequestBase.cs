/*
 * Shared base for CDT conference requests: each instance gets its own id at construction, plus a
 * conference action and a leg one model.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Services;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtConferenceRequestBase : ICdtRequest, IRequestWithId
    {
        public CdtConferenceRequestBase()
        {
            RequestId = GenerateRequestId();
        }

        /// <summary>
        /// The result is "CDT_" followed by the 32 hex digits of a new GUID with no hyphens, so ids
        /// differ per call.
        /// </summary>
        public static string GenerateRequestId()
        {
            return "CDT_" + Guid.NewGuid().ToString("N");
        }
        
        /// <summary>
        /// Get-only, so an instance keeps the id assigned in its constructor.
        /// </summary>
        public string RequestId { get; }

        public CdtInstantMessageService.CdtConferenceAction ConferenceAction { get; set; }

        public ICdtExtensionAppearanceModel LegOneModel { get; set; }
    }
}
