/*
 * UI press wiring: invoke either as a command or as an Action<object>, plus a release command.
 */
using System.Windows.Input;

namespace DrameNix.Common.DialPadState
{
    public interface IUiButtonPressAware
    {
        ICommand InvokeCommand { get; }

        System.Action<object> InvokeAction { get; }

        ICommand ReleaseCommand { get; }
    }
}
