/*
 * Result of a box-on run: at most one box-on connection to connect, a device-toggle flag, and a
 * release reason fixed to CdtBoxOn.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using Newtonsoft.Json;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtBoxOnConnectionResult : ConnectionResultBase, IConnectionResult<CloudDialToneBoxOnConnection>
    {
        /// <summary>
        /// The setter discards its value, so the reason always reads CdtBoxOn.
        /// </summary>
        public override ReleaseReason ReleaseReason { get => ReleaseReason.CdtBoxOn; set { } }

        public CloudDialToneBoxOnConnection ToConnect { get; set; }


        public bool IsDeviceToggle { get; set; }

        protected override string LogToConnect(string identifier)
        {
            // Writes "ToConnect: Empty" when no connection is set.
            return ToConnect != null ? $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}" : $"ToConnect: Empty";
        }
    }
}
