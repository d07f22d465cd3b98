/*
 * Child window for choosing a button position. The second constructor runs the XAML setup through
 * this() and then binds the given view model as its data context.
 */
using System.Windows;
using MahApps.Metro.SimpleChildWindow;

namespace QuabeVia.Components.RequestInvitation
{
    public partial class ButtonPositionView : ChildWindow
    {
        public ButtonPositionView()
        {
            InitializeComponent();
        }
        public ButtonPositionView(IButtonPositionViewModel buttonPositionViewModel) : this()
        {
            DataContext = buttonPositionViewModel;
        }
    }
}
