namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// One hardware key: its type and index within the type, and the codes the unit reports when
    /// it goes down and up.
    /// </summary>
    public class CloudHubButton
    {
        public CloudHubButton(ButtonType buttonType, uint index, uint downCode, uint upCode)
        {
            ButtonType = buttonType;
            Index = index;
            DownCode = downCode;
            UpCode = upCode;
        }

        public ButtonType ButtonType { get; }
        public uint Index { get; }
        public uint DownCode { get; }
        public uint UpCode { get; }

        public bool Located(uint code)
        {
            return code == DownCode || code == UpCode;
        }
    }
}
