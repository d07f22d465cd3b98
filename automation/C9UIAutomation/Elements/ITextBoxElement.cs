// Stands in for C9UIAutomation.Elements.ITextBoxElement, which the parts name but do not hold: written from its implementers and callers.
using DrameNix.Common.Automation;
namespace C9UIAutomation.Elements
{
    public interface ITextBoxElement : IElement
    {
        bool Enabled { get; }
        void Clear();
        void Click();
        void SetValue(string value);
        string Value { get; }
    }
}
