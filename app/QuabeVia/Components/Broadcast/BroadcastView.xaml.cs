/*
 * Code-behind for the broadcast panel; the constructor taking a view model makes it the binding
 * source once the XAML has loaded.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using C9CallTypes.AudioBroadcast.Contracts;

namespace QuabeVia.Components.Broadcast
{
    [ExcludeFromCodeCoverage]
    public partial class BroadcastView : UserControl
    {
        public BroadcastView()
        {
            InitializeComponent();
        }

        public BroadcastView(IBroadcastViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
