// Stands in for ThemeMode, which no part holds: the themes ThemeService loads, as its callers name them.
namespace C9Theme;

public enum ThemeMode
{
    Dark,
    Classic
}
