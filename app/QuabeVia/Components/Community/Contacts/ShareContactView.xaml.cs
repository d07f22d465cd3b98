using System.Windows.Controls;

namespace QuabeVia.Components.Community.Contacts
{
    /// <summary>
    /// Interaction logic for ShareContact.xaml
    /// </summary>
    public partial class ShareContact: UserControl, IShareContact
    {
        /// <summary>
        /// Builds the visual tree declared in ShareContact.xaml.
        /// </summary>
        public ShareContact()
        {
            InitializeComponent();
        }
    }
}
