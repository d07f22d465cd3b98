// Stands in for C9UIAutomation.PageObjects.IYesNoCancelMessageDialogPage, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.PageObjects
{
    public interface IYesNoCancelMessageDialogPage : IMessageDialogPage
    {
    }
}
