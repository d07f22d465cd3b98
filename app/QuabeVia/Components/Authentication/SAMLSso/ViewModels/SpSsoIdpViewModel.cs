/*
 * Holds the bindable state for the browser login view: the URL to load and two visibilities.
 * OpenBrowser and CloseBrowser always switch the two visibilities as a pair, so after either call
 * the browser and the message pane are not shown together.
 */
using QuabeVia.Components.Authentication.LoginServices;
using Prism.Mvvm;
using System.Windows;

namespace QuabeVia.Components.Authentication.SAMLSso.ViewModels
{
    public class SpSsoIdpViewModel : BindableBase
    {
        private string _address;
        private Visibility _browserVisibility = Visibility.Collapsed;
        /// <summary>
        /// This field keeps its default value, Visible, so before any call the message shows and
        /// the browser is hidden.
        /// </summary>
        private Visibility _messageVisibility;

        public SpSsoIdpViewModel(ILoginManager loginManager)
        {
            LoginManager = loginManager;
        }

        public ILoginManager LoginManager { get; }

        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public Visibility BrowserVisibility
        {
            get => _browserVisibility;
            set => SetProperty(ref _browserVisibility, value);
        }

        public Visibility MessageVisibility
        {
            get => _messageVisibility;
            set => SetProperty(ref _messageVisibility, value);
        }

        public void OpenBrowser()
        {
            BrowserVisibility = Visibility.Visible;
            MessageVisibility = Visibility.Collapsed;
        }

        public void CloseBrowser()
        {
            BrowserVisibility = Visibility.Collapsed;
            MessageVisibility = Visibility.Visible;
        }
    }
}
