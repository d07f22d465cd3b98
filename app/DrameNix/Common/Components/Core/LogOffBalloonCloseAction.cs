/*
 * Three balloon close actions; Close is 0, so default(LogOffBalloonCloseAction) is Close.
 */
namespace DrameNix.Common.Components.Core
{
    public enum LogOffBalloonCloseAction
    {
        Close,
        Ok,
        Extend
    }
}
