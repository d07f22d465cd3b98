// Stands in for the DrameNix.Common.RemoteControl handler interface, which no part holds; written
// from its callers: the dial pad module registers the call type handlers under it and the remote
// control service resolves them all.
namespace DrameNix.Common.RemoteControl
{
    /// <summary>
    /// A handler that carries out remote control requests for one kind of button.
    /// </summary>
    public interface IRemoteControlHandler
    {
    }
}
