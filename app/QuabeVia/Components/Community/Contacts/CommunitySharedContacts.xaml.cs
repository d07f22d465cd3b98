/*
 * Code-behind for the shared contacts view; the constructor only loads the XAML-defined markup and
 * adds no other logic.
 */
using System.Windows.Controls;
using QuabeVia.Components;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Controls.SearchControl;

namespace QuabeVia.Components.Community.Contacts
{
    /// <summary>
    /// Interaction logic for CommunitySharedContacts.xaml
    /// </summary>
    public partial class CommunitySharedContacts : UserControl
    {
        public CommunitySharedContacts()
        {
            InitializeComponent();
        }
    }
}
