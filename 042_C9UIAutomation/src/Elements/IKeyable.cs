using Win32Input;
using Win32Input.ExtensionMethods;

namespace C9UIAutomation.Elements
{
    /// <summary>
    /// SendKeys accepts a key string or a single KeyCode.
    /// </summary>
    public interface IKeyable
    {
        void Clear();

        void SendKeys(string keys);

        void SendKeys(KeyCode keyCode);
    }
}
