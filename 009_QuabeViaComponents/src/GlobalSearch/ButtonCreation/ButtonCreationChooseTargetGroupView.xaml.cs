/*
 * Code-behind for the target-group selection view: it only loads its XAML and implements
 * IButtonCreationChooseTargetGroupView so it can be referenced by that interface.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    /// <summary>
    /// Interaction logic for ButtonCreationChooseTargetGroupView.xaml
    /// </summary>
    public partial class ButtonCreationChooseTargetGroupView : UserControl,
                                                               IButtonCreationChooseTargetGroupView
    {
        public ButtonCreationChooseTargetGroupView()
        {
            InitializeComponent();
        }
    }
}
