/*
 * Code-behind that only loads the dial pad and button pad XAML.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.DialBoard
{
    public partial class DialPadButtonPadView
    {
        public DialPadButtonPadView()
        {
            InitializeComponent();
        }
    }
}
