// Stands in for the WPF UI module, which is in no part: written from QuabeViaAutofacModuleWpf, which
// loads it before the feature modules, and from the theme settings, whose view model asks for the
// theme service that no other module registers.
using System.Windows;
using C9Theme;
using DrameNix.Common;

namespace QuabeVia.Wpf
{
    /// <summary>
    /// Registers the theme service over the application's resources, so a theme picked in the
    /// settings applies to every window; at start it applies the default theme and accent.
    /// </summary>
    public class WpfUiModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            var themeService = new ThemeService(Application.Current.Resources);
            themeService.Init();
            builder.RegisterInstance(themeService).As<IThemeService>();
        }
    }
}
