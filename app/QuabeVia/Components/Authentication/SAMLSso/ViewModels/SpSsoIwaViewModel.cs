/*
 * Holds the bindable state for the integrated Windows authentication view: the login URL that the
 * IWA step sets and the login manager whose login type the view reads.
 */
using QuabeVia.Components.Authentication.LoginServices;
using Prism.Mvvm;
using System.Windows;

namespace QuabeVia.Components.Authentication.SAMLSso.ViewModels
{
    public class SpSsoIwaViewModel : BindableBase
    {
        private string _address;
        /// <summary>
        /// Starts collapsed, and nothing in this class changes it.
        /// </summary>
        private Visibility _browserVisibility = Visibility.Collapsed;

        public SpSsoIwaViewModel(ILoginManager loginManager)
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
    }
}
