/*
 * Code-behind for the call type step's view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public partial class ButtonCreationChooseCallTypeView : UserControl, IButtonCreationChooseCallTypeView
    {
        public ButtonCreationChooseCallTypeView()
        {
            InitializeComponent();
        }
    }
}
