/*
 * Declares the touch-setting view model: a Next command, a touch toggle, and read-only countdown
 * and version labels.
 */
using System.Windows.Input;

namespace QuabeVia.Components.Authentication
{
    public interface ISetTouchSettingViewModel
    {
        ICommand NextCommand { get; }

        bool TouchEnabled { get; set; }
        
        string AutoCloseCountDownLabel { get; }
        string Version { get; }
    }
}
