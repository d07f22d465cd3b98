/*
 * Holds the bindable state for the identity-provider browser view: the address to load, the
 * CefSharp request handler, and whether the browser or a message panel is shown.
 * SpInitiatedWithIdpLoginStep drives it by calling OpenBrowser, then InitializeCall, then
 * CloseBrowser once the login ends.
 */
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using CefSharp;
using CefSharp.Handler;
using Prism.Mvvm;
using System.Windows;
using C9Logging.Contracts;

namespace QuabeVia.Components.Authentication.SAMLSso.ViewModels
{
    public class SpSsoIdpViewModel : BindableBase
    {
        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private string _address;
        private RequestHandler _requestHandler;
        private Visibility _browserVisibility;
        private Visibility _messageVisibility;
        private string _cachePath;

        public ILoginManager LoginManager { get; set; }
        
        public SpSsoIdpViewModel(ILoginManager loginManager, ILogService logService, IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            _logService = logService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            LoginManager = loginManager;
        }

        public string Address
        {
            get { return _address; }
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            set { SetProperty(ref _address, value); }
        }

        /// <summary>
        /// InitializeCall sets this to the login step, which is a CefSharp RequestHandler that
        /// watches the browser's requests for the SAML post.
        /// </summary>
        public RequestHandler RequestHandler
        {
            get { return _requestHandler; }
            set { SetProperty(ref _requestHandler, value); }
        }

        public string CachePath
        {
            get { return _cachePath; }
            set { SetProperty(ref _cachePath, value); }
        }

        public Visibility BrowserVisibility
        {
            get { return _browserVisibility; }
            set { SetProperty(ref _browserVisibility, value); }
        }

        public Visibility MessageVisibility
        {
            get { return _messageVisibility; }
            set { SetProperty(ref _messageVisibility, value); }
        }


        public void InitializeCall(string address, SpInitiatedWithIdpLoginStep samlIdpLoginStep)
        {
            // Address and handler are set together, so the step is the handler for the navigation
            // to this address.
            Address = address;
            RequestHandler = samlIdpLoginStep;
        }
        public void OpenBrowser()
        {
            // OpenBrowser and CloseBrowser always leave exactly one of the browser and the message
            // panel visible.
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
