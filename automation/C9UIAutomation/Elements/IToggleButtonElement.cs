// Stands in for C9UIAutomation.Elements.IToggleButtonElement, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.Elements
{
    public interface IToggleButtonElement : IElement
    {
        bool Enabled { get; }
        void Check(bool check = true);
        bool Checked { get; }
        void Click();
        void Toggle(int offsetX, InputMode inputMode = C9UIAutomation.InputMode.Mouse);
        void Toggle();
        void Toggle(bool check);
    }
}
