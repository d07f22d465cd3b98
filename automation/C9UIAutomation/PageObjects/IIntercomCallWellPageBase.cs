// Stands in for C9UIAutomation.PageObjects.IIntercomCallWellPageBase, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.PageObjects
{
    public interface IIntercomCallWellPageBase : ICallWellContentPage
    {
    }
}
