/*
 * Password-change view that builds its XAML; the second constructor chains to that, then sets the
 * given view model as DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Authentication
{
    [ExcludeFromCodeCoverage]
    public partial class ChangePassword : UserControl
    {
        public ChangePassword() { InitializeComponent(); }

        public ChangePassword(IChangePasswordViewModel changePasswordViewModel) : this() { DataContext = changePasswordViewModel; }
    }
}
