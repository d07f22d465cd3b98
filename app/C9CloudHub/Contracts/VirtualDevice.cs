namespace C9CloudHub.Contracts
{
    /// <summary>
    /// The zero value is DisplayOne, so an unset VirtualDevice targets the top display.
    /// </summary>
    public enum VirtualDevice
    {
        /// <summary>
        /// The first display, on top
        /// </summary>
        DisplayOne,
 
        /// <summary>
        /// The second display, bottom part
        /// </summary>
        DisplayTwo,
 
        /// <summary>
        /// The main I/O device, button, color, USB hub
        /// </summary>
        IO
    }
}
