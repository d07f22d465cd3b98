/*
 * Code-behind for the IWA login view: binds the view model, lets the login step set up the
 * WebView2 control with the login type, and disposes the control on unload.
 */
using QuabeVia.Components.Authentication.SAMLSso.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.Authentication.SAMLSso.Views
{
    /// <summary>
    /// Interaction logic for SpSsoIwaView.xaml
    /// </summary>
    public partial class SpSsoIwaView : UserControl
    {
        public SpSsoIwaView(SpSsoIwaViewModel vm, SpInitiatedWithIwaLoginStep loginStep)
        {
            DataContext = vm;
            InitializeComponent();
            loginStep.WebView2EnvironmentSetupForSso(WebView2Component, vm.LoginManager.LoginType);
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The ?. skips disposal when the control was never created.
            WebView2Component?.Dispose();
        }
    }
}
