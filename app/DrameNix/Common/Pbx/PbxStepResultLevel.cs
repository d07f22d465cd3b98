/*
 * Six step levels; Idle is zero and the default.
 */
namespace DrameNix.Common.Pbx
{
    public enum PbxStepResultLevel
    {
        Idle,
        UnRegistering,
        Registering,
        Success,
        Faulted,
        RegisterFailedAndWaiting
    }
}
