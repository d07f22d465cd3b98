/*
 * Holds the result of the send step: a success flag and a reason, an optional connection to
 * connect, and appearances to split. Its log output describes ToConnect.
 */
using System.Collections.Generic;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtUnsupervisedInstantMessageSendResult : ConnectionResultBase, IConnectionResult<CloudDialToneConnection>
    {
        public CdtUnsupervisedInstantMessageSendResult()
        {
            // Starts as an empty list so callers can iterate ToSplit without a null check, unless
            // the list is later reassigned.
            ToSplit = new List<ICdtExtensionAppearanceModel>();
        }
        public bool Succeed { get; set; }
        public string FailureReason { get; set; }

        public override ReleaseReason ReleaseReason { get; set; }
        public CloudDialToneConnection ToConnect { get; set; }
        public IList<ICdtExtensionAppearanceModel> ToSplit { get; set; }

        /// <summary>
        /// An empty string is returned instead of null when the base produces no log.
        /// </summary>
        public override string GenerateLog(string identifier) => base.GenerateLog(identifier) ?? "";

        protected override string LogToConnect(string identifier)
        {
            if (ToConnect != null)
            {
                return "ToConnect: \n - " + ToConnect.GenerateLog(identifier);
            }

            return "ToConnect: Empty";
        }
    }
}
