// Written from its caller, the on-screen console's view model: one key of its dial pad.
using System.Windows.Input;

namespace C9CloudHub.Wpf.VirtualCloudHub
{
    /// <summary>
    /// A dial pad key: the dial pad index it presses and the command the view binds it to.
    /// </summary>
    public interface IVirtualCloudHubNumberPadButton
    {
        uint Index { get; }
        ICommand Command { get; set; }
    }
}
