/*
 * Code-behind that only loads the connection-creation view's markup and is excluded from code
 * coverage.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    /// <summary>
    /// Interaction logic for CreateConnection.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class CreateConnection : UserControl
    {
        public CreateConnection()
        {
            InitializeComponent();
        }
    }
}
