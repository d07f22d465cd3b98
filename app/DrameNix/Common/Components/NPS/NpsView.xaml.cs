/*
 * Code-behind for the NPS view that only loads its XAML content.
 */
using System.Windows.Controls;

namespace DrameNix.Common.Components.NPS
{
    public partial class NpsView : UserControl
    {
        public NpsView()
        {
            InitializeComponent();
        }
    }
}
