/*
 * Code-behind for the loading view that both lookup steps name as their View; it only loads its
 * XAML.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    /// <summary>
    /// Interaction logic for ButtonCreationLoadDataView.xaml
    /// </summary>
    public partial class ButtonCreationLoadDataView : UserControl, IButtonCreationLoadDataView
    {
        public ButtonCreationLoadDataView()
        {
            InitializeComponent();
        }
    }
}
