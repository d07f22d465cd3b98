/*
 * Code-behind for the confirmation view; it only loads its XAML and implements
 * IButtonCreationConfirmationView, the confirmation chainable's View type.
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
