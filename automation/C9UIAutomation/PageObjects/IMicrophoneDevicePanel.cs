/*
 * Adds to IDevicePanelSuper a read and an adjust for the microphone boost level, both as int.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IMicrophoneDevicePanel : IDevicePanelSuper
    {
        int GetMicBoostLevel();
        void AdjustMicBoost(int level);
    }
}
