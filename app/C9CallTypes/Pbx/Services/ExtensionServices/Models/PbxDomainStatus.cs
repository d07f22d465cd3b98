namespace C9CallTypes.Pbx.Services.ExtensionServices.Models
{
    public enum PbxDomainStatus
    {
        /// <summary>
        /// Zero is the default, so a new value means not initialized yet.
        /// </summary>
        Uninitialized = 0,
        Connected,
        Disconnected,

        // Members below are added from the callers.
        Never
    }
}
