/*
 * Wraps each ItemsSource entry in a MultiSelectComboBoxItem with a Selected flag, and keeps those
 * flags, the bound SelectedItems list and the three-state AllSelected value in step. Ticking a
 * wrapper calls UpdateSelectedItem, which edits SelectedItems and recomputes AllSelected. A
 * CollectionChanged on an observable SelectedItems reticks the wrappers through
 * SelectedItemsChanged, and setting AllSelected to true or false pushes that value onto every
 * wrapper. Wrappers are rebuilt from scratch when an observable ItemsSource is assigned or raises
 * CollectionChanged. Equality checks in the AllSelected and Selected setters stop these callbacks
 * from looping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace DrameNix.Common.Controls.MultiSelectComboBox
{
    public class MultiSelectComboBox : ComboBox, INotifyPropertyChanged
    {
        /// <summary>
        /// Wrappers for the current source entries in source order; a new list replaces it on each
        /// rebuild, and it is null until the first one.
        /// </summary>
        private IList<MultiSelectComboBoxItem> _innerItems;

        /// <summary>
        /// Three-state summary: true when every wrapper is ticked (also for an empty list), false
        /// when none is, null when mixed.
        /// </summary>
        private bool? _allSelected;

        /// <summary>
        /// Its change callback moves the CollectionChanged subscription from the old collection to
        /// the new one and rebuilds the wrappers.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register($"ItemsSource", typeof(IEnumerable), typeof(MultiSelectComboBox), new PropertyMetadata(null, OnItemsSourceChanged));

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MultiSelectComboBox multiSelectComboBox)
            {
                multiSelectComboBox.OnItemSourceChanged(e.OldValue, e.NewValue);
            }
        }

        public static readonly DependencyProperty SelectAllTextProperty = DependencyProperty.Register($"SelectAllText", typeof(string), typeof(MultiSelectComboBox), new PropertyMetadata("Select All"));

        public string SelectAllText
        {
            get => (string)GetValue(SelectAllTextProperty);
            set => SetValue(SelectAllTextProperty, value);
        }
        
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register($"ItemTemplate", typeof(DataTemplate), typeof(MultiSelectComboBox), new PropertyMetadata(null));

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register($"SelectedItems", typeof(IEnumerable), typeof(MultiSelectComboBox), new PropertyMetadata(null, OnSelectedItemsChanged));

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MultiSelectComboBox multiSelectComboBox)
            {
                multiSelectComboBox.OnUpdateSelectedItems(e.OldValue, e.NewValue);
            }
        }

        public IEnumerable SelectedItems
        {
            get => (IEnumerable)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty DisplaySelectAllProperty = DependencyProperty.Register($"DisplaySelectAll", typeof(bool), typeof(MultiSelectComboBox), new PropertyMetadata(true));

        public bool DisplaySelectAll
        {
            get => (bool)GetValue(DisplaySelectAllProperty);
            set => SetValue(DisplaySelectAllProperty, value);
        }

        public static readonly DependencyProperty SelectedItemsContentTemplateProperty = DependencyProperty.Register($"SelectedItemsContentTemplate", typeof(DataTemplate), typeof(MultiSelectComboBox), new PropertyMetadata(null));

        public DataTemplate SelectedItemsContentTemplate
        {
            get => (DataTemplate)GetValue(SelectedItemsContentTemplateProperty);
            set => SetValue(SelectedItemsContentTemplateProperty, value);
        }

        /// <summary>
        /// Writing true or false ticks or unticks every wrapper; writing null only notifies and
        /// leaves the wrappers as they are.
        /// </summary>
        public bool? AllSelected
        {
            get => _allSelected;
            set
            {
                //Don't do any update if value is set to same value
                if (value == _allSelected) return;

                //Set first _allSelected, so we don't get some recursive update
                _allSelected = value;
                OnPropertyChanged();
                TryUpdateItemSelections();
            }
        }

        private void TryUpdateItemSelections()
        {
            if (AllSelected == true)
            {
                //Prevent recursive loops by skipping already selected items
                foreach (var item in InnerItems.Where(i => !i.Selected))
                {
                    // Each tick calls back into UpdateSelectedItem, which recomputes this property
                    // mid-loop: with three unticked wrappers it goes from true to null after the
                    // first tick, stays null after the second, and returns to true after the
                    // third.
                    item.Selected = true;
                }
            }
            else if (AllSelected == false)
            {
                //Prevent recursive loops by skipping already unselected items
                foreach (var item in InnerItems.Where(i => i.Selected))
                {
                    item.Selected = false;
                }
            }
        }

        /// <summary>
        /// Wrappers are rebuilt here only when the new source implements INotifyCollectionChanged;
        /// for any other value InnerItems keeps its previous contents.
        /// </summary>
        private void OnItemSourceChanged(object eOldValue, object eNewValue)
        {
            if (eNewValue is INotifyCollectionChanged newObservableCollection)
            {
                OnCollectionChanged(this, null);
                newObservableCollection.CollectionChanged += OnCollectionChanged;
            }

            if (eOldValue is INotifyCollectionChanged oldObservableCollection)
            {
                oldObservableCollection.CollectionChanged -= OnCollectionChanged;
            }
        }

        /// <summary>
        /// Ignores its arguments and rebuilds from the whole ItemsSource, so every kind of change,
        /// whether add, remove or reset, is handled the same way.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ItemsSource != null)
            {
                // OfType drops null entries, and fresh wrappers start unticked, so tick states
                // come only from SelectedItems below.
                var itemSource = ItemsSource.OfType<object>().Select(i => new MultiSelectComboBoxItem(this, i)).ToList();

                var selectedItems = SelectedItems as IList;
                foreach (var item in itemSource)
                {
                    // Ticking a wrapper calls UpdateSelectedItem, which adds nothing here because
                    // the entry is already in the list.
                    if (selectedItems != null && selectedItems.Contains(item.Context))
                        item.Selected = true;
                }

                InnerItems = itemSource;
                // Example: three wrappers with two ticked give null, all ticked give true and none
                // give false; an empty source gives true because All holds on no elements.
                AllSelected = InnerItems.All(i => i.Selected) ? true : InnerItems.All(i => !i.Selected) ? (bool?)false : null;
            }
            else
            {
                // With no source the summary falls to false, and InnerItems keeps its previous
                // wrappers.
                AllSelected = false;
            }
        }

        /// <summary>
        /// Notifies only when a different list instance is assigned; each rebuild makes a new list,
        /// so every rebuild notifies.
        /// </summary>
        public IList<MultiSelectComboBoxItem> InnerItems
        {
            get => _innerItems;
            set
            {
                if (Equals(value, _innerItems)) return;
                _innerItems = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Assigns and notifies only when the default comparer sees a change, and returns whether
        /// it did.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Called by a wrapper after its Selected flag really changes. The entry is added only when
        /// absent, so ticking never duplicates it. If SelectedItems is observable, the Add or
        /// Remove re-enters SelectedItemsChanged, which finds the wrappers already matching and
        /// writes nothing.
        /// </summary>
        public void UpdateSelectedItem(object context, bool value)
        {
            if (SelectedItems is IList selectedItems)
            {
                if (!selectedItems.Contains(context) && value)
                {
                    selectedItems.Add(context);
                }
                else if (!value)
                {
                    selectedItems.Remove(context);
                }
            }

            // Before the first rebuild there are no wrappers, so AllSelected keeps its value.
            if (InnerItems == null) return;

            if (InnerItems.All(i=>i.Selected))
            {
                AllSelected = true;
            }
            else if (InnerItems.All(i => !i.Selected))
            {
                AllSelected = false;
            }
            else
            {
                AllSelected = null;
            }
        }

        /// <summary>
        /// Only an observable SelectedItems is synced: the old list is unhooked, then the wrappers
        /// are matched to the new list at once and again on each of its changes.
        /// </summary>
        private void OnUpdateSelectedItems(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldItemsSource)
            {
                oldItemsSource.CollectionChanged -= SelectedItemsChanged;
            }

            if (newValue is INotifyCollectionChanged newItemsSource)
            {
                SelectedItemsChanged(this, null);
                newItemsSource.CollectionChanged += SelectedItemsChanged;
            }
        }

        /// <summary>
        /// Two passes: tick the wrappers whose entry is in the list, then untick the ticked
        /// wrappers whose entry is not. For example, list {A} with A and B ticked leaves only A
        /// ticked. Each change runs UpdateSelectedItem, which also refreshes AllSelected.
        /// </summary>
        private void SelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!(SelectedItems is IList selectedItems)) return;
            if (InnerItems == null) return;

            // Entries are matched to wrappers by Equals, and only the first matching wrapper is
            // ticked; the unticking pass below uses the list's own Contains.
            foreach (var item in selectedItems)
            {
                var innerItem = InnerItems.FirstOrDefault(f => Equals(f.Context, item));

                if (innerItem != null && !innerItem.Selected)
                {
                    innerItem.Selected = true;
                }
            }

            foreach (var innerItem in InnerItems.Where(i => i.Selected))
            {
                if (!selectedItems.Contains(innerItem.Context))
                {
                    innerItem.Selected = false;
                }
            }
        }
    }
}
