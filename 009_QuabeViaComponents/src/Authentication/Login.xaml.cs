/*
 * Login view: builds its XAML, and the overload then sets the given LoginViewModel as DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Authentication
{
    [ExcludeFromCodeCoverage]
    public partial class Login : UserControl
    {
        public Login() { InitializeComponent(); }

        public Login(LoginViewModel loginViewModel) : this() { DataContext = loginViewModel; }
    }
}
