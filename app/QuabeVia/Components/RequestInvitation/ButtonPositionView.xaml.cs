/*
 * Child window bound to a button-position view model; the overload calls this() so
 * InitializeComponent runs before DataContext is set.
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

        public ButtonPositionView(IButtonPositionViewModel buttonPositionViewModel)
            : this()
        {
            DataContext= buttonPositionViewModel;
        }
    }
}
