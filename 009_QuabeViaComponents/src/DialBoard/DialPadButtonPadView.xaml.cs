/*
 * Code-behind for a user control whose only runtime work is loading its XAML markup.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.DialBoard
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public partial class DialPadButtonPadView : UserControl
    {
        public DialPadButtonPadView()
        {
            InitializeComponent();
        }
    }
}
