/*
 * Code-behind for the own group selection view; it only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation;

public partial class ButtonCreationChooseSelfGroupView : UserControl, IButtonCreationChooseSelfGroupView
{
    public ButtonCreationChooseSelfGroupView()
    {
        InitializeComponent();
    }
}
