/*
 * Base types for entries in the global search list: a base with selection state and change
 * notification, a generic variant that wraps a fixed underlying object, and a section header item
 * that can never be selected.
 */
using Prism.Mvvm;

namespace QuabeVia.Components.GlobalSearch
{
    public abstract class GlobalSearchItemBase : BindableBase, IGlobalSearchItem
    {
        private bool _isSelected;

        public virtual bool IsSelected
        {
            get { return _isSelected; }
            // SetProperty raises PropertyChanged only when the value actually changes.
            set { SetProperty(ref _isSelected, value); }
        }

        public abstract bool Selectable { get; }
        public abstract GlobalSearchItemType ItemType { get; }
    }

    public abstract class GlobalSearchItemBase<T> : GlobalSearchItemBase, IGlobalSearchItem<T>
    {
        protected GlobalSearchItemBase(T underlying)
        {
            Underlying = underlying;
        }

        public T Underlying { get; }
    }

    public class GlobalSearchStaticHeaderItem : GlobalSearchItemBase
    {
        public GlobalSearchStaticHeaderItem(string header)
        {
            Header = header;
        }

        public string Header { get; }

        public override bool Selectable => false;

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Header;
    }
}
