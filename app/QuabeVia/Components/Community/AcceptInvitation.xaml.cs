/*
 * Code-behind for the invitation-accept view; it only loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Community
{
    [ExcludeFromCodeCoverage]
    public partial class AcceptInvitation : UserControl
    {
        public AcceptInvitation()
        {
            InitializeComponent();
        }
    }
}
