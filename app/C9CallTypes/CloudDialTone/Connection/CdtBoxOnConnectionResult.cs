/*
 * Result of a box-on action that holds at most one box-on connection to connect. Its release
 * reason is fixed.
 */
using C9CallTypes.CloudDialTone.Contracts.Connection;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtBoxOnConnectionResult : ConnectionResultBase, IConnectionResult<ICloudDialToneBoxOnConnection>
    {
        /// <summary>
        /// The setter discards assigned values, so this always reads BoxOn.
        /// </summary>
        public override ReleaseReason ReleaseReason
        {
            get => ReleaseReason.BoxOn;
            set
            {
            }
        }

        public ICloudDialToneBoxOnConnection ToConnect { get; set; }

        public bool IsDeviceToggle { get; set; }

        /// <summary>
        /// With nothing to connect, the log reads "ToConnect: Empty".
        /// </summary>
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
