/*
 * Holds the TV audio connection to bring up, with a fixed release reason and log formatting.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class TvAudioConnectionResult : ConnectionResultBase, IConnectionResult<TvAudioConnection>
    {
        #region Overrides
        
        /// <summary>
        /// Assignments are ignored, so this always returns OutgoingCallReleased.
        /// </summary>
        public override ReleaseReason ReleaseReason
        {
            get { return ReleaseReason.OutgoingCallReleased; }
            set { }
        }

        /// <summary>
        /// GenerateLog is not overridden here, so whatever the base returns is passed on unchanged.
        /// </summary>
        protected override string LogToConnect(string identifier)
        {
            return ToConnect != null ? $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}" : "ToConnect: Empty";
        }
        
        #endregion Overrides

        public TvAudioConnection ToConnect { get; set; }
    }
}
