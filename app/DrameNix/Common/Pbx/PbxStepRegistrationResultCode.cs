/*
 * Seven registration step outcomes; None is zero, the default when a field is left unset.
 */
namespace DrameNix.Common.Pbx
{
    public enum PbxStepRegistrationResultCode
    {
        None,
        Requested,
        TimeOut,
        UserCanceled,
        NoPrimaryExtension,
        NoDomain,
        DomainsExhausted
    }
}
