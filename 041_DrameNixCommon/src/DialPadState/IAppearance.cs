namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// These are the result of a transfer
    /// </summary>
    public interface IAppearance : IDialPadItem
    {
        /// <summary>
        /// Distinguishes several appearances of the same extension.
        /// </summary>
        int InstanceId { get; set; }
    }
}
