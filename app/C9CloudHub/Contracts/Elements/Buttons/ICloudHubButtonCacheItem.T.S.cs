/*
 * Declares a typed button cache item that wraps a dial-pad item. Alongside it sit a connection
 * state, label and content text, an audio target and selection, and a priority flag.
 */
using DrameNix.Common.Components.Audio;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Contracts.Elements.Buttons
{
    /// <summary>
    /// S must implement IDialPadItem, while T is unconstrained, so the connection state can be any
    /// type.
    /// </summary>
    public interface ICloudHubButtonCacheItem<T, S>:
        ICloudHubButtonCacheItem
        where S : IDialPadItem
    {
        S Underlying { get; }
        T ConnectionState { get; set; }
        string ButtonLabel { get; set; }
        string ButtonContent { get; set; }
        MineTra.Contracts.AudioDeviceTarget AudioDeviceTarget { get; set; }
        MineTra.Contracts.AudioDeviceAvailable AudiodeviceSelected { get; set; }
        bool IsPriority { get; set; }
    }
}
