/*
 * Code-behind for the confirmation view; it only loads its XAML and implements
 * IButtonCreationConfirmationView so it can be referenced by that interface.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    /// <summary>
    /// Interaction logic for ButtonCreationConfirmationView.xaml
    /// </summary>
    public partial class ButtonCreationConfirmationView : UserControl, IButtonCreationConfirmationView
    {
        public ButtonCreationConfirmationView()
        {
            InitializeComponent();
        }
    }
}
