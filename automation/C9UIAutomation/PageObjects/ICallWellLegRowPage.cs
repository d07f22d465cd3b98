/*
 * One conference leg: name, number and label read through methods, plus mute, unmute and release.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICallWellLegRowPage
    {
        string Name();
        string Number();
        string AppearanceInstanceLabel();
        void MuteCall();
        void UnmuteCall();
        void Release();
    }
}
