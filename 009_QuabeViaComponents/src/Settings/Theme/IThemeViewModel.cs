/*
 * Declares a theme view model with settable back and close commands and a settable theme service.
 */
using System.Windows.Input;
using C9Theme;

namespace QuabeVia.Components.Settings.Theme
{
    public interface IThemeViewModel
    {
        ICommand PreviousCommand { get; set; }
        ICommand CloseFlyoutCommand { get; set; }
 
        IThemeService ThemeService { get; set; }
    }
}
