/*
 * Code-behind for the forgot-password view. The second constructor sets the supplied view model as
 * DataContext after running the generated initialization.
 */
using System.Diagnostics.CodeAnalysis;
using MahApps.Metro.SimpleChildWindow;

namespace QuabeVia.Components.Authentication
{
    [ExcludeFromCodeCoverage]
    public partial class ForgotPassword
    {
        public ForgotPassword()
        {
            InitializeComponent();
        }

        public ForgotPassword(IForgotPasswordViewModel forgotPasswordViewModel) : this()
        {
            DataContext = forgotPasswordViewModel;
        }
    }
}
