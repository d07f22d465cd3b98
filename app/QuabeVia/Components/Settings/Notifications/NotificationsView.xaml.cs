/*
 * Code-behind for the notifications view. The view-model constructor runs the XAML setup first,
 * then makes the view model the DataContext that the bindings read.
 */
using System.Diagnostics.CodeAnalysis;

namespace QuabeVia.Components.Settings.Notifications
{
    /// <summary>
    ///   Interaction logic for NotificationsView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class NotificationsView
    {
        public NotificationsView()
        {
            InitializeComponent();
        }

        public NotificationsView(INotificationsViewModel viewModel)
            : this()
        {
            DataContext = viewModel;
        }
    }
}
