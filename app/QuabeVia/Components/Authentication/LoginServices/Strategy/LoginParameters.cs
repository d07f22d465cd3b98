/*
 * Carries the host value that strategies test in CanHandleLogin.
 */
namespace QuabeVia.Components.Authentication.LoginServices.Strategy
{
    public record LoginParameters(string SymphonyHost);
}
