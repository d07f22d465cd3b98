/*
 * A checkbox entry for an assigned button in a group context menu; Check takes the wanted state.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IGroupContextMenuAssignedButton
    {
        string Name { get; }
        bool IsChecked { get; }
        string GetButtonName();
        void Check(bool enable);
    }
}
