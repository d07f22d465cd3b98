// Stands in for C9UIAutomation.Elements.IContextMenuElement, which the parts name but do not hold: written from its implementers and callers.
using Keys = Win32Input.KeyCode;
namespace C9UIAutomation.Elements
{
    public interface IContextMenuElement : IElement
    {
        void SendKeys(string keys);
        void SendKeys(Keys keyCode);
    }
}
