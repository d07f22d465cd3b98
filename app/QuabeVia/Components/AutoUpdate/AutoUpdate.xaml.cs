/*
 * Auto-update view: builds its XAML, and the overload binds the given AutoUpdateViewModel as
 * DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.AutoUpdate
{
    [ExcludeFromCodeCoverage]
    public partial class AutoUpdate : UserControl
    {
        public AutoUpdate()
        {
            InitializeComponent();
        }

        public AutoUpdate(AutoUpdateViewModel autoUpdateViewModel) : this() { DataContext = autoUpdateViewModel; }
    }
}
