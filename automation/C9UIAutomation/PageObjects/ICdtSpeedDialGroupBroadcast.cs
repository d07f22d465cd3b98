/*
 * A speed-dial group broadcast entry with a button label, a selection flag, and Select and
 * DeSelect methods; Select's argument defaults to true.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICdtSpeedDialGroupBroadcast
    {
        string ButtonLabel { get; }
        bool IsSelected { get; }
        void Select(bool select = true);
        void DeSelect();
    }
}
