/*
 * Produces a log string for the given identifier.
 */
namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface ILogInfo
    {
        string GenerateLog(string identifier);
    }
}
