// Stands in for IThemeService, which no part holds: the theme that the theme settings page sets
// (ThemeService implements it).
namespace C9Theme;

public interface IThemeService
{
    ThemeMode? SelectedTheme { get; set; }
}
