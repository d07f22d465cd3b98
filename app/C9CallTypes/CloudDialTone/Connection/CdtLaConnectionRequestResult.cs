/*
 * Result of a line-appearance connection request, whose ToConnect is the call to set up and is
 * written to the log.
 */
using C9CallTypes.CloudDialTone.Contracts.Connection;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtLaConnectionRequestResult : ConnectionResultBase, IConnectionResult<ICloudDialToneConnection>
    {
        public ICloudDialToneConnection ToConnect { get; set; }
        public override ReleaseReason ReleaseReason { get; set; }
        /// <summary>
        /// A null base log becomes an empty string.
        /// </summary>
        public override string GenerateLog(string identifier)
        {
            return base.GenerateLog(identifier) ?? "";
        }
        /// <summary>
        /// Writes "ToConnect: Empty" when no connection is set.
        /// </summary>
        protected override string LogToConnect(string identifier)
        {
            return ToConnect != null
                ? "ToConnect: \n - " + ToConnect.GenerateLog(identifier)
                : "ToConnect: Empty";
        }
    }
}
