/*
 * User control whose data context is the given ISetTouchSettingViewModel when built through the
 * second constructor; the parameterless one only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.Authentication
{
    /// <summary>
    /// Interaction logic for SetTouchSettingView.xaml
    /// </summary>
    public partial class SetTouchSettingView : UserControl
    {
        public SetTouchSettingView()
        {
            InitializeComponent();
        }

        public SetTouchSettingView(ISetTouchSettingViewModel vm)
            : this()
        {
            this.DataContext = vm;
        }
    }
}
