// Stands in for C9UIAutomation.PageObjects.ICdtTransferConferenceLeg1CallWellPageBase, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.PageObjects
{
    public interface ICdtTransferConferenceLeg1CallWellPageBase : ICallWellContentPage
    {
    }
}
