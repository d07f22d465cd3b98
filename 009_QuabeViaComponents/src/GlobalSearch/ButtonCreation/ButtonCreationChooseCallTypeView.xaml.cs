/*
 * Code-behind for the call type selection view; it only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation;

public partial class ButtonCreationChooseCallTypeView : UserControl, IButtonCreationChooseCallTypeView
{
    public ButtonCreationChooseCallTypeView()
    {
        InitializeComponent();
    }
}
