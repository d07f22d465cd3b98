/*
 * Builds a tree of named, checkable nodes that mirrors how reflection objects are laid out and
 * decides which of their properties appear in Description text. RefreshDescription walks an
 * object's properties and matches each one by name against this node's children. For checked
 * properties it appends "name: value" pairs. For object collections it sets a "name [count]"
 * description and recurses into each item with the matching child node. SetCheckStatus pushes one
 * check state down the whole subtree.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Prism.Mvvm;

namespace DrameNix.Common.SocketObjectMonitor
{
    public class BindableReflectionObjectDecriptor : BindableBase, IBindableReflectionObjectDecriptor
    {
        private readonly Dictionary<string, IBindableReflectionObjectDecriptor> _lookup;

        public BindableReflectionObjectDecriptor(string name)
            : this(name, Enumerable.Empty<IBindableReflectionObjectDecriptor>())
        { }

        public BindableReflectionObjectDecriptor(string name, IEnumerable<IBindableReflectionObjectDecriptor> children)
        {
            Name = name;
            Children = new ObservableCollection<IBindableReflectionObjectDecriptor>(children);

            // ToDictionary throws ArgumentException on duplicate child names. The lookup is built
            // once, so children added to Children later are ignored by RefreshDescription.
            _lookup = Children.ToDictionary(c => c.Name, c => c);

            // Nodes start checked. The field is assigned directly, so no change notification fires
            // during construction.
            _isChecked = true;
        }

        public string Name { get; }
        public ObservableCollection<IBindableReflectionObjectDecriptor> Children { get; set; }
        public void RefreshDescription(IReflectionObject reflectionObject, string sourcePropertyName)
        {
            // Objects that cannot hold a Description are left untouched.
            var bindableReflection = reflectionObject as IBindableReflectionItem;
            if (bindableReflection == null)
                return;

            var sb = new StringBuilder();
            // For example, a recursive call passes "item[0]", which gives the prefix "item[0]: ".
            if (!string.IsNullOrEmpty(sourcePropertyName))
                sb.Append(sourcePropertyName + ": ");

            foreach (var prop in reflectionObject.Properties)
            {
                IBindableReflectionObjectDecriptor bindableInnerObj;
                // A property with no child node of the same name is skipped entirely.
                if (_lookup.TryGetValue(prop.PropertyName, out bindableInnerObj))
                {
                    // Collection properties pass even when unchecked, so the items nested in them
                    // still get their descriptions refreshed.
                    if (bindableInnerObj.IsChecked || prop is BindableReflectionObjectEnumerableProperty)
                    {
                        var valueProperty = prop as ReflectionValueProperty;
                        if (valueProperty != null)
                        {
                            sb.Append(prop.PropertyName ?? "");
                            if (!string.IsNullOrEmpty(prop.PropertyName))
                                sb.Append(": ");

                            // For example, property Id with value 5 appends "Id: 5 ", including
                            // the trailing space.
                            sb.Append(valueProperty.Value + " ");
                        }
                        else if (!(prop is ReflectionReferenceProperty))
                        {
                            var objectEnumerableProp = prop as BindableReflectionObjectEnumerableProperty;
                            if (objectEnumerableProp != null)
                            {
                                // For example, "Orders [3]". Count() enumerates Value to get the
                                // number.
                                objectEnumerableProp.Description = string.Format("{0} [{1}]", prop.PropertyName,
                                    objectEnumerableProp.Value.Count());
                                int index = 0;

                                foreach (var val in objectEnumerableProp.Value)
                                    bindableInnerObj.RefreshDescription(val, string.Format("item[{0}]", index++));
                            }
                        }
                    }
                }
            }
            // Overwrites the old text. Reference properties never contribute to it.
            bindableReflection.Description = sb.ToString();
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value); }
        }

        /// <summary>
        /// Sets this node first, then recurses, so the whole subtree ends in the same state.
        /// </summary>
        public void SetCheckStatus(bool check)
        {
            IsChecked = check;
            foreach (var child in Children)
                child.SetCheckStatus(check);
        }
    }
}
