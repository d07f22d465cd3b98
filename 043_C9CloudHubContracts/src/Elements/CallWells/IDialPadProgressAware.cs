// Stands in for the marker interface that the CloudHub call wells implement and the backspace
// navigator tests for; written from its callers in 018, it holds no members.
namespace C9CloudHub.Contracts.Elements.CallWells
{
    /// <summary>
    /// A call well that shows the dial pad entry in progress, so the backspace key edits it.
    /// </summary>
    public interface IDialPadProgressAware
    {
    }
}
