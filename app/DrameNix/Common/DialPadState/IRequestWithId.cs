/*
 * A request carrying a string RequestId, which ISfuRequest builds on.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IRequestWithId
    {
        string RequestId { get; }
    }
}
