/*
 * Lists Symphony login outcomes, from none through errors and cancellation to success.
 */
namespace QuabeVia.Components.Authentication.LoginServices.Context
{
    public enum SymphonyLoginStatusCode
    {
        None,
        TransientError,
        FatalError,
        AllRetryFailed,
        LoginProcessCancelled,
        Success
    }
}
