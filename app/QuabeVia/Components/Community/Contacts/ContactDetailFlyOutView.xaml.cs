/*
 * Code-behind for the contact detail fly-out; it only loads its markup and marks the control with
 * IContactDetailFlyOutView.
 */
using DrameNix.Common;
using System.Windows.Controls;

namespace QuabeVia.Components.Community.Contacts
{
    /// <summary>
    /// Interaction logic for ContactDetailFlyOutView.xaml
    /// </summary>
    public partial class ContactDetailFlyOutView : UserControl, IContactDetailFlyOutView
    {
        public ContactDetailFlyOutView()
        {
            InitializeComponent();
        }
    }
}
