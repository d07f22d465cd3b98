/*
 * Code-behind for a child window that loads its XAML and, when given a view model, uses it as the
 * window's data context.
 */
using System.Windows.Controls;
using MahApps.Metro.SimpleChildWindow;

namespace QuabeVia.Components.Cdt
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
