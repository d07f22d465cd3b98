/*
 * Child-window view for password reset; the overload chains to the XAML constructor, then binds
 * the supplied view model as DataContext.
 */
using MahApps.Metro.SimpleChildWindow;
using System.Diagnostics.CodeAnalysis;

namespace QuabeVia.Components.Authentication
{
    [ExcludeFromCodeCoverage]
    public partial class ForgotPassword : ChildWindow
    {
        public ForgotPassword() { InitializeComponent(); }

        public ForgotPassword(IForgotPasswordViewModel forgotPasswordViewModel) : this() { DataContext = forgotPasswordViewModel; }
    }
}
