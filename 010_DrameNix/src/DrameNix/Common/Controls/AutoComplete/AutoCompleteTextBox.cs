/*
 * A TextBox that narrows a list of IAutoCompletable items as the user types and lets the user pick
 * one with the arrow keys, Enter or a command. ItemsSource and ExtraItemsSource are merged by
 * RefreshCollection into PreselectionItems, whose default collection view (_view) is sorted,
 * filtered and used as the dropdown's cursor. A text edit reaches UpdateText only after 200 ms
 * without typing; UpdateText then rewrites the view filter, preselects the first match and opens
 * the dropdown through IsOpen. Committing an item goes through SetPreselection, which writes the
 * item's Name into Text and sets SelectedItem, and the throttled UpdateText that follows sees the
 * name match and closes the dropdown instead of filtering again.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using DrameNix.Contracts;
using Prism.Commands;

namespace DrameNix.Common.Controls.AutoComplete
{
    /// <summary>
    /// PreselectionItems, PreselectedItem and IsOpen are plain CLR properties that raise
    /// PropertyChanged rather than dependency properties, so templates bind to them by name; each
    /// of their setters ignores an equal value.
    /// </summary>
    public class AutoCompleteTextBox : TextBox, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteTextBox),
                new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty ExtraItemsSourceProperty =
            DependencyProperty.Register("ExtraItemsSource", typeof(IEnumerable), typeof(AutoCompleteTextBox),
                new PropertyMetadata(null, OnExtraItemsSourceChanged));

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark",
            typeof(string), typeof(AutoCompleteTextBox), new PropertyMetadata(null));


        /// <summary>
        /// The change callback copies the new value into the CLR AllowSort property, which rebuilds
        /// the item list; the CLR property never writes back to this dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register("AllowSort",
            typeof(bool),
            typeof(AutoCompleteTextBox), new PropertyMetadata(true, AllowSortChanged));

        /// <summary>
        /// Two-way by default. Any change, including one pushed in by a binding, runs
        /// SetPreselection: a non-null item fills Text and closes the dropdown, while null clears
        /// Text.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem",
            typeof(object), typeof(AutoCompleteTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnSelectedItemChanged));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(AutoCompleteTextBox),
                new PropertyMetadata(null));
        
        public static readonly DependencyProperty AllowClearProperty =
            DependencyProperty.Register("AllowClear", typeof(bool), typeof(AutoCompleteTextBox),
                new PropertyMetadata(true));

        /// <summary>
        /// Updated on every keystroke by OnTextChanged, without the 200 ms delay that filtering
        /// has.
        /// </summary>
        public static readonly DependencyProperty HasTextProperty =
            DependencyProperty.Register("HasText", typeof(bool), typeof(AutoCompleteTextBox),
                new PropertyMetadata(false));

        private bool _isOpen;

        // To avoid the endless loop, when a new item is preselected.
        // When selecting the dropdown item or press enter then the text is getting updated
        // which causes the OnTextChanged event to trigger
        // which causes the dataview to refresh and to set a new preselected item
        // which causes the text to get updated...

        private IAutoCompletable _preselectedItem;
        private ObservableCollection<IAutoCompletable> _preselectionItems;
        /// <summary>
        /// Default view of the current PreselectionItems. It is replaced whenever that collection
        /// is replaced, and the constructor's AllowSort assignment builds the first one.
        /// </summary>
        private ICollectionView _view;
        private bool _allowSort;

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            var textBox = obj as AutoCompleteTextBox;
            textBox.UpdateSelectedItem(args.OldValue as IAutoCompletable, args.NewValue as IAutoCompletable);
        }


        private static void AllowSortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AutoCompleteTextBox textbox)
            {
                textbox.AllowSort = (bool)e.NewValue;
            }
        }

        private void UpdateSelectedItem(IAutoCompletable oldItem, IAutoCompletable newItem)
        {
            SetPreselection(newItem);
        }

        public AutoCompleteTextBox()
        {
            // Throttle emits only after 200 ms pass with no further TextChanged, so typing "abc"
            // quickly filters once for "abc" rather than three times. The callback runs off the UI
            // thread, hence the Dispatcher hop before Text or the view is touched.
            Observable.FromEventPattern<TextChangedEventArgs>(this, "TextChanged")
                .Throttle(TimeSpan.FromMilliseconds(200))
                .Subscribe(e => OnThrottledTextChanged());

            void OnThrottledTextChanged()
            {
                Dispatcher.BeginInvoke(new Action(() => { UpdateText(Text); }));
            }

            PreviewKeyDown += OnPreviewKeyDown;

            // Lets a dropdown item commit itself through the same SetPreselection path that Enter
            // uses.
            SetPreselectionCommand = new DelegateCommand<IAutoCompletable>(SetPreselection);

            // Clearing Text leads, after the throttle, to UpdateText's empty branch, which clears
            // SelectedItem, PreselectedItem and the filter.
            DeleteSelectedItemCommand = new DelegateCommand(() => { Text = string.Empty; });

            // Runs RefreshCollection while ItemsSource is still null. That creates an empty
            // PreselectionItems and with it the first _view, which the key handler dereferences.
            AllowSort = true;

            ToggleCommand = new DelegateCommand(() => { });
        }

        public ICommand ToggleCommand { get; }

        public ICommand DeleteSelectedItemCommand { get; private set; }

        public IEnumerable ExtraItemsSource
        {
            get { return (IEnumerable)GetValue(ExtraItemsSourceProperty); }
            set { SetValue(ExtraItemsSourceProperty, value); }
        }

        public ICommand SetPreselectionCommand { get; }

        public bool HasText
        {
            get { return (bool)GetValue(HasTextProperty); }
            set { SetValue(HasTextProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ObservableCollection<IAutoCompletable> PreselectionItems
        {
            get => _preselectionItems;
            set
            {
                // RefreshCollection always passes a new collection, so this check only skips
                // assigning the same instance twice.
                if (Equals(value, _preselectionItems))
                {
                    return;
                }

                _preselectionItems = value;
                RaisePropertyChanged();
                // The view must be rebuilt because a default collection view belongs to one
                // collection instance.
                RefreshView();
            }
        }

        public IAutoCompletable PreselectedItem
        {
            get => _preselectedItem;
            set
            {
                if (Equals(value, _preselectedItem))
                {
                    return;
                }

                _preselectedItem = value;
                RaisePropertyChanged();
            }
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                if (value == _isOpen)
                {
                    return;
                }

                _isOpen = value;
                RaisePropertyChanged();
            }
        }

        public bool AllowSort
        {
            get => _allowSort;
            set
            {
                // Not compared with the old value: every assignment rebuilds the collection and
                // the view, even when the value is unchanged.
                _allowSort = value;
                RefreshCollection();
            }
        }

        public bool AllowClear
        {
            get { return (bool)GetValue(AllowClearProperty); }
            set { SetValue(AllowClearProperty, value); }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            HasText = !string.IsNullOrEmpty(Text);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void CollectionChange(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset in either source rebuilds the whole merged list rather than
            // patching it.
            RefreshCollection();
        }

        private static void OnExtraItemsSourceChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            (obj as AutoCompleteTextBox)?.UpdateItemsSource(e.OldValue as IEnumerable, e.NewValue as IEnumerable);
        }

        private static void OnItemsSourceChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            (obj as AutoCompleteTextBox)?.UpdateItemsSource(e.OldValue as IEnumerable, e.NewValue as IEnumerable);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // Moving before the first item leaves CurrentItem null, which ends the loop. Items
                // with IsSelectable false are stepped over, and when no selectable item is found
                // PreselectedItem stays unchanged.
                _view.MoveCurrentToPrevious();
                var creds = _view.CurrentItem as IAutoCompletable;
                while (creds != null && creds.IsSelectable == false)
                {
                    _view.MoveCurrentToPrevious();
                    creds = _view.CurrentItem as IAutoCompletable;
                }

                if (creds is { IsSelectable: true })
                {
                    PreselectedItem = creds;
                }
            }
            else if (e.Key == Key.Down)
            {
                // The same skipping walk runs forward. Past the last item nothing is preselected
                // and the dropdown is left as it is. Unlike Up, a successful Down also opens the
                // dropdown.
                _view.MoveCurrentToNext();
                var creds = _view.CurrentItem as IAutoCompletable;
                while (creds != null && creds.IsSelectable == false)
                {
                    _view.MoveCurrentToNext();
                    creds = _view.CurrentItem as IAutoCompletable;
                }

                if (creds is not { IsSelectable: true })
                {
                    return;
                }

                PreselectedItem = creds;

                if (IsOpen == false)
                {
                    IsOpen = true;
                }
            }
            else if (e.Key == Key.Return)
            {
                /// This is meant to prevent a strange bug which occurs when you for example
                /// select a preselectable item in the dropdown and press enter, which in turn 
                /// updates the text but doesn't trigger the item preselection and IsOpen update.
                if (PreselectedItem is not { IsSelectable: true })
                {
                    return;
                }

                // Commits the highlighted item: Text becomes its Name, it becomes SelectedItem,
                // and the dropdown closes.
                SetPreselection(PreselectedItem);

                SelectedItem = SelectedItem;
            }
            else if (e.Key == Key.Escape)
            {
                // Drops the typed text and restores the committed item's Name, closing the
                // dropdown; with no committed item nothing happens.
                if (SelectedItem is IAutoCompletable)
                {
                    SetPreselection((IAutoCompletable)SelectedItem);
                }
            }
        }

        private void RefreshCollection()
        {
            // Without ItemsSource the list is empty, even if ExtraItemsSource has items.
            if (ItemsSource == null)
            {
                PreselectionItems = new ObservableCollection<IAutoCompletable>();
                return;
            }

            var list = ItemsSource.OfType<IAutoCompletable>();
            var listExtra = ExtraItemsSource?.OfType<IAutoCompletable>();

            // OfType drops entries that are not IAutoCompletable. Union keeps first-seen order and
            // drops duplicates by Equals, e.g. ItemsSource [A, B] and ExtraItemsSource [B, C] give
            // [A, B, C]; sorting by Name happens later in the view.
            var result = listExtra == null ? list : list.Union(listExtra);

            PreselectionItems = new ObservableCollection<IAutoCompletable>(result);
        }

        private void RefreshView()
        {
            var view = CollectionViewSource.GetDefaultView(PreselectionItems);

            if (AllowSort)
            {
                // A fresh view of a new collection starts without sorting, so this description is
                // added once per view.
                view.SortDescriptions.Add(new SortDescription("Name",
                    ListSortDirection.Ascending)); // We could add something like SortBy property here... 
            }

            if (_view != null)
            {
                // Carries the current text filter over, so a source update while the user is
                // typing keeps the list narrowed.
                view.Filter = _view.Filter;
            }

            _view = view;
        }

        private void SetPreselection(IAutoCompletable autoCompletable)
        {
            // To know: SelectedItem is in no way linked to PreselectedItem. So if you need a copy of the
            // PreselectedItem you need to separately link that.

            if (autoCompletable is not null)
            {
                PreselectedItem = autoCompletable;
                // Setting Text raises TextChanged. 200 ms later UpdateText finds Text equal to
                // SelectedItem's Name and takes its closing branch, which ends the loop described
                // at the field.
                Text = PreselectedItem.Name;

                // Reference comparison, skipped when already equal, so a call coming from
                // OnSelectedItemChanged does not assign the property again.
                if (SelectedItem != PreselectedItem)
                {
                    SelectedItem = PreselectedItem;
                }

                CaretIndex = 0; // This puts the caret in the beginning. 
                // Selecting the whole name means the next keystroke replaces it.
                SelectAll();
                IsOpen = false;
            }
            else
            {
                // A null item clears the text, which after the throttle also clears SelectedItem.
                DeleteSelectedItemCommand.Execute(null);
            }
        }

        private void UpdateItemsSource(IEnumerable oldItemsSource, IEnumerable newItemsSource)
        {
            if (oldItemsSource is System.Collections.Specialized.INotifyCollectionChanged oldNotify)
            {
                // CollectionChangedEventManager keeps weak handlers, so a long-lived source does
                // not keep this control alive. The old source is detached first so that only the
                // current sources trigger refreshes.
                System.Collections.Specialized.CollectionChangedEventManager.RemoveHandler(oldNotify, CollectionChange);
            }

            if (newItemsSource is System.Collections.Specialized.INotifyCollectionChanged newNotify)
            {
                System.Collections.Specialized.CollectionChangedEventManager.AddHandler(newNotify, CollectionChange);
            }

            RefreshCollection();
        }

        private void UpdateText(string text)
        {
            if (_view is null)
            {
                return;
            }

            // We do this within an IF ELSE STATEMENT to prevent resetting SelectedItem and setting IsOpen to False.
            // Basically it should prevent the dropdown from collapsing when you delete item properties (forwards/backwards)
            if (string.IsNullOrEmpty(text))
            {
                // Empty text shows the full list with nothing preselected, and IsOpen is left as
                // it is.
                SelectedItem = null;
                PreselectedItem = null;
                _view.Filter = null;
            }
            else if ((SelectedItem == null || ((IAutoCompletable)SelectedItem).Name != Text) &&
                     (SelectedItem as IMultiAutoCompletable)?.MultiSearch?.Contains(text) != true)
            {
                // This branch runs only when the text is not the committed item's Name and not one
                // of its MultiSearch terms; that term check is exact and case-sensitive.
                var val = text.ToLowerInvariant();
                _view.Filter = o =>
                {
                    if (o is IAutoCompletable m)
                    {
                        // Name matches as a case-insensitive substring, but a MultiSearch entry
                        // must equal the whole lowercased text. For example, text "ab" keeps an
                        // item named "Cable" but not an item whose only term is "abc".
                        if (!m.Name.ToLowerInvariant().Contains(val))
                        {
                            return (m as IMultiAutoCompletable)?.MultiSearch?.Select(p => p.ToLowerInvariant())
                                .Contains(val) == true;
                        }

                        return true;
                    }

                    return false;
                };

                // Makes sure (check) the preselection is the 1st match in the view (e.g. the 1st dropdown item)
                // Also makes sure the preselection is updated 
                if (_view.MoveCurrentToPosition(0))
                {
                    // Position 0 is the first match after sorting. On an empty result the move
                    // fails and nothing is preselected.
                    PreselectedItem = _view.CurrentItem as IAutoCompletable;
                }
                else
                {
                    PreselectedItem = null;
                }

                // The dropdown opens even when no item matches.
                IsOpen = true;
            }
            else
            {
                // Text equals the committed item's Name or one of its terms, as it does right
                // after SetPreselection, so the dropdown closes and the full list returns.
                IsOpen = false;
                _view.Filter = null;
            }
        }
    }
}
