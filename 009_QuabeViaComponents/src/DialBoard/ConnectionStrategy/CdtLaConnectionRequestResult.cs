/*
 * Result of placing a first leg. ToConnect holds the new connection; log output falls back to an
 * empty string, and "ToConnect: Empty" is logged when no connection was created.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtLaConnectionRequestResult : ConnectionResultBase,
        IConnectionResult<CloudDialToneConnection>
    {
        public CloudDialToneConnection ToConnect { get; set; }

        public override ReleaseReason ReleaseReason { get; set; }

        public override string GenerateLog(string identifier)
        {
            return base.GenerateLog(identifier) ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
            if (ToConnect != null)
            {
                // Each line of the connection's own log follows a newline and dash under the
                // ToConnect heading.
                return $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}";
            }

            return "ToConnect: Empty";
        }
    }
}
