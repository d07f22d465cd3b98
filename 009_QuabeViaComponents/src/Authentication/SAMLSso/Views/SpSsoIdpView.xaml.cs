/*
 * Code-behind for the identity-provider browser view. The constructor taking SpSsoIdpViewModel
 * builds the XAML content first, then uses that model as DataContext.
 */
using CefSharp.Wpf;
using QuabeVia.Components.Authentication.SAMLSso.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.Authentication.SAMLSso.Views
{
    public partial class SpSsoIdpView : UserControl
    {
        public SpSsoIdpView()
        {
            InitializeComponent();
        }

        public SpSsoIdpView(SpSsoIdpViewModel spSsoIdpViewModel) : this()
        {
            DataContext = spSsoIdpViewModel;
        }
    }
}
