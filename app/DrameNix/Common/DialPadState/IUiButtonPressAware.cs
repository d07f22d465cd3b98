/*
 * UI press hooks: invoke and release commands, plus invoke as a plain Action.
 */
using System;
using System.Windows.Input;

namespace DrameNix.Common.DialPadState
{
    public interface IUiButtonPressAware
    {
        ICommand InvokeCommand { get; }
        Action<object> InvokeAction { get; }
        ICommand ReleaseCommand { get; }
    }
}
