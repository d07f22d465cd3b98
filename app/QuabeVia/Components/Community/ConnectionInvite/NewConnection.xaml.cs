/*
 * Child window for creating a connection; the view-model constructor first runs the parameterless
 * one so the XAML is loaded before the data context is assigned.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using MahApps.Metro.SimpleChildWindow;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    [ExcludeFromCodeCoverage]
    public partial class NewConnection : ChildWindow
    {
        public NewConnection()
        {
            InitializeComponent();
        }

        public NewConnection(INewConnectionViewModel newConnectionWindowViewModel) : this()
        {
            DataContext = newConnectionWindowViewModel;
        }
    }
}
