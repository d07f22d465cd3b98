/*
 * A reflection object that UI can bind to. BindableItems keeps only the properties that are object
 * collections (IReflectionObjectEnumerableProperty), and Description is change-notifying text that
 * an outside caller fills in.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Mvvm;

namespace DrameNix.Common.SocketObjectMonitor
{
    public class BindableReflectionObject : ReflectionObject, IBindableReflectionItem
    {
        public BindableReflectionObject(IList<IReflectionProperty> properties)
            : base(properties)
        {
            // The collection properties are filtered once, here. Later changes to the property
            // list are not reflected.
            BindableItems = new ObservableCollection<IReflection>(properties.OfType<IReflectionObjectEnumerableProperty>());
        }

        private ObservableCollection<IReflection> _bindableItems;
        public ObservableCollection<IReflection> BindableItems
        {
            get { return _bindableItems; }
            private set { SetProperty(ref _bindableItems, value); }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
    }
}
