/*
 * Bindable model for the IWA view that only exposes the login manager passed to its constructor.
 */
using CefSharp;
using QuabeVia.Components.Authentication.LoginServices;
using CefSharp.OffScreen;
using Prism.Mvvm;

namespace QuabeVia.Components.Authentication.SAMLSso.ViewModels
{
    public class SpSsoIwaViewModel : BindableBase
    {
        public SpSsoIwaViewModel(ILoginManager loginManager)
        {
            LoginManager = loginManager;
        }
        public ILoginManager LoginManager { get; set; }
    }
}
