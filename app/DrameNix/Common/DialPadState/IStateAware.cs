/*
 * Read-only busy and offline flags.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IStateAware
    {
        bool IsBusy { get; }
        bool IsOffline { get;}
    }
}
