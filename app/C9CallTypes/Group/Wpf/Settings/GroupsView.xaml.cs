/*
 * WPF code-behind for the broadcast groups settings view. The second constructor loads the XAML
 * and then binds the injected view model as the data context.
 */
namespace C9CallTypes.Group.Wpf.Settings
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    [ExcludeFromCodeCoverage]
    public partial class GroupsView : UserControl
    {
        public GroupsView()
        {
            this.InitializeComponent();
        }

        public GroupsView(IGroupsViewModel groupsViewModel)
            : this()
        {
            this.DataContext = groupsViewModel;
        }
    }
}
