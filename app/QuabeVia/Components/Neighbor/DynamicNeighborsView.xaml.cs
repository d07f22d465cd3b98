/*
 * Code-behind for a user control whose parameterized constructor builds the XAML content and then
 * uses the given neighbors view model as its DataContext.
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
