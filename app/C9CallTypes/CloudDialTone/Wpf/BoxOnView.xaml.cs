/*
 * Code-behind for a MahApps child window: the XAML supplies the layout, and an optional view model
 * becomes its binding source.
 */
using C9CallTypes.CloudDialTone.Wpf.Model;
using MahApps.Metro.SimpleChildWindow;

namespace C9CallTypes.CloudDialTone.Wpf
{
    public partial class BoxOnView : ChildWindow
    {
        public BoxOnView()
        {
            InitializeComponent();
        }

        public BoxOnView(IBoxOnViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
