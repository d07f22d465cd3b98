/*
 * Code-behind for the change-password view. The second constructor sets the supplied view model as
 * DataContext after running the generated initialization.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.Authentication
{
    [ExcludeFromCodeCoverage]
    public partial class ChangePassword
    {
        public ChangePassword()
        {
            InitializeComponent();
        }

        public ChangePassword(IChangePasswordViewModel changePasswordViewModel) : this()
        {
            DataContext = changePasswordViewModel;
        }
    }
}
