// Stands in for IBindableReflectionItem, which no part holds: an entry of the monitor's tree that
// shows a description and bindable children.
using System.Collections.ObjectModel;

namespace DrameNix.Common.SocketObjectMonitor
{
    public interface IBindableReflectionItem
    {
        ObservableCollection<IReflection> BindableItems { get; }
        string Description { get; set; }
    }
}
