/*
 * Enumerates the three audio device labels automation uses: LHS, MIC and RHS.
 */
namespace DrameNix.Common.Automation
{
    public enum AudioDeviceText
    {
        LHS,
        MIC,
        RHS
    }
}
