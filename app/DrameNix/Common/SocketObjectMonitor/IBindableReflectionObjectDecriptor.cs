// Stands in for IBindableReflectionObjectDecriptor, which no part holds: the members of
// BindableReflectionObjectDecriptor that it and the socket object monitor call.
using System.Collections.ObjectModel;

namespace DrameNix.Common.SocketObjectMonitor
{
    public interface IBindableReflectionObjectDecriptor
    {
        string Name { get; }
        ObservableCollection<IBindableReflectionObjectDecriptor> Children { get; set; }
        bool IsChecked { get; set; }
        void RefreshDescription(IReflectionObject reflectionObject, string sourcePropertyName = null);
        void SetCheckStatus(bool check);
    }
}
