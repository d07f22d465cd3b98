/*
 * An assigned button in group settings: read its label or remove it.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IGroupAssignedButtonSettingPage
    {
        string AssignedButtonLabel();
        void RemoveButton();
    }
}
