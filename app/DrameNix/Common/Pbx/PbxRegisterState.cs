/*
 * Four registration states; None is zero and the default.
 */
namespace DrameNix.Common.Pbx
{
    public enum PbxRegisterState
    {
        None,
        ConfigurationLoaded,
        Registering,
        Registered
    }
}
