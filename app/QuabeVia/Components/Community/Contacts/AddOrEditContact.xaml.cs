/*
 * Code-behind for the add-or-edit contact user control; the constructor only loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Community.Contacts
{
    public partial class AddOrEditContact : UserControl, IAddOrEditContact
    {
        public AddOrEditContact()
        {
            InitializeComponent();
        }
    }
}
