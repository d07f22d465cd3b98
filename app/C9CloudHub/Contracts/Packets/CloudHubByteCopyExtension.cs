namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// Text to fixed-width packet fields for the packet builders of this namespace; the work is
    /// done by DrameNix.Common.DialPadState.CloudHub.CloudHubByteCopyExtension.
    /// </summary>
    public static class CloudHubByteCopyExtension
    {
        public static byte[] GetBytes(this string value, int size, bool preserveLeft = true)
        {
            return DrameNix.Common.DialPadState.CloudHub.CloudHubByteCopyExtension.GetBytes(value, size, preserveLeft);
        }
    }
}
