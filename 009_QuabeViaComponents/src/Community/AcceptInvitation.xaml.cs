/*
 * Code-behind for a WPF user control; its constructor only loads the XAML, and it holds no logic.
 */
namespace QuabeVia.Components.Community
{
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    [ExcludeFromCodeCoverage]
    public partial class AcceptInvitation : UserControl
    {
        public AcceptInvitation()
        {
            this.InitializeComponent();
        }
    }
}
