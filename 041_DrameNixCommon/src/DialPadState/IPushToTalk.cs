namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Display PTT warning modal when calling CompleteTransfer
    /// </summary>
    public interface IPushToTalk
    {
        /// <summary>
        /// True while push-to-talk is in effect.
        /// </summary>
        bool PushToTalk { get; set; }
    }
}
