/*
 * Code-behind for the button board control: InitializeComponent loads its XAML, and ContentControl
 * exposes the named _contentControl element to IButtonBoardView callers.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace C9ButtonBoard.Wpf.Settings
{
    [ExcludeFromCodeCoverage]
    public partial class ButtonBoardView : UserControl, IButtonBoardView
    {
        public ButtonBoardView()
        {
            InitializeComponent();
        }

        public ContentControl ContentControl => _contentControl;
    }
}
