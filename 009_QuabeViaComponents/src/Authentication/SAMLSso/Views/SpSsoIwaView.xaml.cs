/*
 * Code-behind for the IWA view. The constructor taking SpSsoIwaViewModel chains to the
 * parameterless one to build the XAML content, then sets that model as DataContext.
 */
using QuabeVia.Components.Authentication.SAMLSso.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.Authentication.SAMLSso.Views
{
    /// <summary>
    /// Interaction logic for SpSsoIwaView.xaml
    /// </summary>
    public partial class SpSsoIwaView : UserControl
    {
        public SpSsoIwaView()
        {
            InitializeComponent();
        }

        public SpSsoIwaView(SpSsoIwaViewModel spSsoIwaViewModel):this()
        {
            DataContext = spSsoIwaViewModel;
        }
    }
}
