/*
 * A collection-of-objects property that UI can bind to. BindableItems exposes the items, and
 * Description is the "name [count]" text that BindableReflectionObjectDecriptor.RefreshDescription
 * writes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DrameNix.Common.SocketObjectMonitor
{
    public class BindableReflectionObjectEnumerableProperty : ReflectionObjectEnumerableProperty, IBindableReflectionItem
    {
        public BindableReflectionObjectEnumerableProperty(string propertyName, IList<IReflectionObject> value)
            : base(propertyName, value)
        {
            // Copies the items into a new observable collection at construction.
            BindableItems = new ObservableCollection<IReflection>(value);
        }

        private ObservableCollection<IReflection> bindableItems;
        public ObservableCollection<IReflection> BindableItems
        {
            get { return bindableItems; }
            set { SetProperty(ref bindableItems, value); }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }
    }
}
