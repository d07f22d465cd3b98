/*
 * Code-behind for a child window whose bindings read from the connection view model passed to its
 * constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.Converters;
using DrameNix.Common.Controls.AutoComplete;
using MahApps.Metro.SimpleChildWindow;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    /// <summary>
    ///     Interaction logic for NewConnection.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class NewConnection : ChildWindow
    {
        public NewConnection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the XAML is loaded before DataContext is
        /// set.
        /// </summary>
        public NewConnection(INewConnectionViewModel newConnectionWindowViewModel) : this()
        {
            DataContext = newConnectionWindowViewModel;
        }
    }
}
