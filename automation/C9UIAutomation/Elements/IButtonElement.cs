// Stands in for C9UIAutomation.Elements.IButtonElement, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.Elements
{
    public interface IButtonElement : IElement
    {
        void Click();
        void ClickAndHold();
        void ContextClick();
        bool Enabled { get; }
        void Invoke();
        void MouseClick();
        void Release();
    }
}
