/*
 * Keyboard input: clear, send a key string, or send a single KeyCode.
 */
using Win32Input;

namespace C9UIAutomation.Elements
{
    public interface IKeyable
    {
        void Clear();

        void SendKeys(string keys);

        void SendKeys(KeyCode keyCode);
    }
}
