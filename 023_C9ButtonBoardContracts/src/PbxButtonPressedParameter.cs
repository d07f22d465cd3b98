namespace C9ButtonBoard.Contracts
{
    using DalbeDex.Common.Models;

    /// <summary>
    /// used as teh parameter into IPbxService.ButtonPress
    /// </summary>
    public class PbxButtonPressedParameter
    {
        /// <summary>
        /// CallModel to press on
        /// </summary>
        public IPbxCallItem CallModel { get; set; }

        /// <summary>
        /// If CallModel is null can be used to select active call
        /// </summary>
        public string ContactId { get; set; }

        /// <summary>
        /// If CallModel is null can be used to select active call
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// If CallModel is null can be used to select active call
        /// </summary>
        public int InstanceId { get; set; }

        /// <summary>
        /// DialPad index pressed
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// set mute state on call model
        /// 
        /// incomplete solution, future implementations may wish to set this anyway even if already muted,
        ///   so that when click process is complete mute status should persist
        /// </summary>
        public bool Mute { get; set; }

        /// <summary>
        /// Parameterless so the members can be set with an object initialiser.
        /// </summary>
        public PbxButtonPressedParameter()
        {
        }
    }
}
