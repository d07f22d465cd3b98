/*
 * Theme fly-out contract with previous and close commands and a settable IThemeService.
 */
namespace QuabeVia.Components.Settings.Theme
{
    using System.Windows.Input;

    using C9Theme;

    public interface IThemeViewModel
    {
        ICommand PreviousCommand { get; set; }

        ICommand CloseFlyoutCommand { get; set; }

        IThemeService ThemeService { get; set; }
    }
}
