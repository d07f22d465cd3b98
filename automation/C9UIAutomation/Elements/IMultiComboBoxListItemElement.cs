// Stands in for C9UIAutomation.Elements.IMultiComboBoxListItemElement, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.Elements
{
    public interface IMultiComboBoxListItemElement : IElement
    {
        void Check(bool check = true);
        bool Checked { get; }
    }
}
