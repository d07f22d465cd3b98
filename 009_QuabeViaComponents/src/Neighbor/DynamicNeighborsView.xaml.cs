/*
 * Code-behind for the neighbors view; the view-model constructor chains through this() so the XAML
 * is loaded before DataContext is set.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.Neighbor
{
    /// <summary>
    /// Interaction logic for DynamicNeighborsView.xaml
    /// </summary>
    public partial class DynamicNeighborsView : UserControl
    {
        public DynamicNeighborsView()
        {
            InitializeComponent();
        }

        public DynamicNeighborsView(IDynamicNeighborsViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
