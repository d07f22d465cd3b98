namespace C9CloudHub.Contracts
{
    /// <summary>
    /// Defines the buttons for used in cloudhub
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// All devices
        /// </summary>
        Button,

        /// <summary>
        /// Context devices
        /// </summary>
        Context,

        /// <summary>
        /// Group devices
        /// </summary>
        Group,

        /// <summary>
        /// Directory navigation button
        /// </summary>
        Dialpad,
        
        /// <summary>
        /// Settings navigation only
        /// </summary>
        Settings,

        /// <summary>
        /// Volume down
        /// </summary>
        VolumeDown,

        /// <summary>
        /// Volume up
        /// </summary>
        VolumeUp,

        /// <summary>
        /// Handset
        /// </summary>
        Handset,

        /// <summary>
        /// Hold
        /// </summary>
        Hold,

        /// <summary>
        /// Release
        /// </summary>
        Release
    }
}
