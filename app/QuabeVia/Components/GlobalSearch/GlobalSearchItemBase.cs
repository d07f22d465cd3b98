/*
 * Provides the common base for global search rows. Every row declares whether it can be selected
 * and what its item type is, and carries an IsSelected flag that notifies bound views. The generic
 * form also keeps the wrapped object, set once at construction.
 */
using Prism.Mvvm;

namespace QuabeVia.Components.GlobalSearch
{
    public abstract class GlobalSearchItemBase : BindableBase, IGlobalSearchItem
    {
        private bool _isSelected;

        protected GlobalSearchItemBase()
        {
        }

        public abstract bool Selectable { get; }

        public virtual bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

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
}
