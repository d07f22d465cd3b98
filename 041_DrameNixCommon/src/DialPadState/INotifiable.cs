namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Used to indicate a dial pad item has an event associated to it
    /// </summary>
    public interface INotifiable
    {
        /// <summary>
        /// Set while an event is pending for the item.
        /// </summary>
        bool Notified { get; set; }
    }
}
