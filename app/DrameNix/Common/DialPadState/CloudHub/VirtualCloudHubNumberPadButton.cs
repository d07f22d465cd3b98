namespace DrameNix.Common.DialPadState.CloudHub {
    using System.Windows.Input;

    /// <summary>
    /// One key of the on-screen console's dial pad: the digit, the letters shown under it, and the
    /// dial pad index it presses.
    /// </summary>
    public class VirtualCloudHubNumberPadButton {
        public VirtualCloudHubNumberPadButton(string number, string letters, uint index) {
            Number = number;
            Letters = letters;
            Index = index;
        }

        public string Number { get; }
        public string Letters { get; }
        public uint Index { get; }
        public ICommand Command { get; set; }
    }
}
