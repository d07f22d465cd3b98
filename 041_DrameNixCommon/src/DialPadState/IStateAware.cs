/*
 * Read-only busy and offline flags; IButtonDialPadItem extends this interface.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IStateAware
    {
        bool IsBusy { get; }
        bool IsOffline { get; }
    }
}
