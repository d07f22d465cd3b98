// Written from its caller, the on-screen console's view model, which builds the twelve dial pad
// keys from a digit, the letters under it and the dial pad index.
using System.Windows.Input;

namespace C9CloudHub.Wpf.VirtualCloudHub
{
    /// <summary>
    /// One key of the on-screen console's dial pad.
    /// </summary>
    public class VirtualCloudHubNumberPadButton : IVirtualCloudHubNumberPadButton
    {
        public VirtualCloudHubNumberPadButton(string number, string letters, uint index)
        {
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
