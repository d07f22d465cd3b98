/*
 * Severity of an error entry. Its default value is Error.
 */
namespace DrameNix.Common.ErrorHandling
{
    public enum ErrorLevel
    {
        Error,
        Info,
        Warning,
    }
}
