/*
 * A button that exposes a separate command for touch invoke.
 */
using System.Windows.Input;

namespace DrameNix.Common.DialPadState
{
    public interface ITouchAwareButton
    {
        ICommand TouchInvokeCommand { get; }
    }
}
