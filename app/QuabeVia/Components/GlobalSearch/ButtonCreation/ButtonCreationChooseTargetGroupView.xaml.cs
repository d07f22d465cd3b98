/*
 * Code-behind for the choose-target-group view; it only loads its XAML and implements
 * IButtonCreationChooseTargetGroupView, the View type of the choose chainable.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    /// <summary>
    /// Interaction logic for ButtonCreationChooseTargetGroupView.xaml
    /// </summary>
    public partial class ButtonCreationChooseTargetGroupView : UserControl, IButtonCreationChooseTargetGroupView
    {
        public ButtonCreationChooseTargetGroupView()
        {
            InitializeComponent();
        }
    }
}
