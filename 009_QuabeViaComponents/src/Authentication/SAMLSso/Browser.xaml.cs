/*
 * Code-behind for the SSO sign-in window. InitializeCall loads the sign-in address into the
 * embedded browser and installs the manager as its request handler. ShowError swaps the browser
 * out for an error message.
 */
using System.Windows.Controls;
using CefSharp;

namespace QuabeVia.Components.Authentication.SAMLSso
{
    /// <summary>
    /// Interaction logic for Browser.xaml
    /// </summary>
    public partial class Browser 
    {
        public Browser()
        {
            InitializeComponent();
        }

        public void InitializeCall(string address, SamlLoginManager samlLoginManager)
        {
            SAMLBrowser.Address = address;
            SAMLBrowser.RequestHandler = samlLoginManager;
            SAMLBrowser.Focus();
        }

        public void CloseBrowser()
        {
            // Disposing frees the embedded browser. The manager does this just before it closes
            // the window.
            SAMLBrowser.Dispose();
        }

        public void ShowError(string errorMessage)
        {
            SAMLBrowser.Visibility = System.Windows.Visibility.Hidden;
            BorderBrowser.Visibility = System.Windows.Visibility.Hidden;
            TxtBlockError.Text = errorMessage;
            TxtBlockError.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
