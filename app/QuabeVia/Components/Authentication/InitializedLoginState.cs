/*
 * Lists the ways a login can be initialized, with None as the default value.
 */
namespace QuabeVia.Components.Authentication
{
    public enum InitializedLoginState
    {
        None,
        WithTraditionalLogin,
        WithIwa,
        WithSp,
        WithIdp
    }
}
