// Stands in for the design-time data that GroupsView.xaml names (d:DataContext, ignored when the
// program runs); no part holds it.
namespace C9CallTypes.GroupBroadcast.Wpf.DesignTime
{
    public class GroupsViewModelIntellisenseData
    {
    }
}
