/*
 * Code-behind for the enhanced directory view, which only loads its XAML.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.Community.EnhancedDirectory
{
    public partial class EnhancedDirectoryView : UserControl
    {
        public EnhancedDirectoryView()
        {
            InitializeComponent();
        }
    }
}
