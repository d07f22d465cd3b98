// Stands in for LogOffResult, which no part holds: how a log-off run ended, as the login manager,
// the login strategies and the main view name it.
namespace QuabeVia.Components.Authentication.LoginServices.LogoffSteps
{
    public enum LogOffResult
    {
        None,
        NotRan,
        Completed,
        Success,
        WithErrors,
        TimedOut
    }
}
