/*
 * Turns a TextBox into a filtering picker over IAutoCompletable items. ItemsSource and the
 * optional ExtraItemsSource are merged by RefreshCollection into PreselectionItems, whose setter
 * rebuilds _view, the default collection view that holds the sort order and the text filter.
 * Typing reaches UpdateText only after a 200 ms pause, on the dispatcher, where it filters _view,
 * preselects the first match and opens the list. Up and Down move _view's current item to change
 * the preselection, and Return commits it through SetPreselection, which writes Text and
 * SelectedItem and closes the list; an outside change to SelectedItem takes the same path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using Prism.Commands;

namespace DrameNix.Common.Controls.AutoComplete
{
    /// <summary>
    /// IsOpen, PreselectedItem and PreselectionItems are plain fields rather than dependency
    /// properties, so changes to them are announced through PropertyChanged.
    /// </summary>
    public class AutoCompleteTextBox : TextBox, INotifyPropertyChanged
    {
        /// <summary>
        /// ItemsSource and ExtraItemsSource both route into UpdateItemsSource, and only their
        /// IAutoCompletable items are ever listed.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof (IEnumerable), typeof (AutoCompleteTextBox),
            new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty ExtraItemsSourceProperty = DependencyProperty.Register(
            "ExtraItemsSource", typeof (IEnumerable), typeof (AutoCompleteTextBox),
            new PropertyMetadata(null, OnExtraItemsSourceChanged));

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark",
            typeof (string), typeof (AutoCompleteTextBox), new PropertyMetadata(null));

        /// <summary>
        /// The change callback copies the value into the CLR AllowSort property, which keeps its
        /// own field and never reads this dependency property back.
        /// </summary>
        public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register("AllowSort",
            typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata(true, AllowSortChanged));

        /// <summary>
        /// Binds two-way by default; each new value is passed to SetPreselection, and a value that
        /// is not IAutoCompletable arrives there as null and clears the text.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem",
            typeof (object), typeof (AutoCompleteTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnSelectedItemChanged));

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate",
            typeof (DataTemplate), typeof (AutoCompleteTextBox), new PropertyMetadata(null));

        public static readonly DependencyProperty AllowClearProperty = DependencyProperty.Register("AllowClear",
            typeof (bool), typeof (AutoCompleteTextBox), new PropertyMetadata(true));

        public static readonly DependencyProperty HasTextProperty = DependencyProperty.Register("HasText",
            typeof (bool), typeof (AutoCompleteTextBox), new PropertyMetadata(false));

        private bool _isOpen;
        private IAutoCompletable _preselectedItem;
        private ObservableCollection<IAutoCompletable> _preselectionItems;
        /// <summary>
        /// Default view of the current PreselectionItems; it is replaced every time that collection
        /// is rebuilt.
        /// </summary>
        private ICollectionView _view;
        private bool _allowSort;

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate) GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((AutoCompleteTextBox) obj).UpdateSelectedItem(args.OldValue as IAutoCompletable, args.NewValue as IAutoCompletable);
        }
        private static void AllowSortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = d as AutoCompleteTextBox;

            if (sender != null)
            {
                sender.AllowSort = (bool) e.NewValue;
            }
        }

        private void UpdateSelectedItem(IAutoCompletable oldItem, IAutoCompletable newItem)
        {
            SetPreselection(newItem);
        }

        public AutoCompleteTextBox()
        {
            // Each TextChanged restarts the 200 ms timer, so typing "abc" quickly yields one
            // UpdateText call; Throttle delivers on a timer thread, so BeginInvoke returns to the
            // UI thread before Text and _view are touched, and Text is read at that later moment.
            Observable.FromEventPattern<TextChangedEventArgs>(this, "TextChanged").Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(e=>Dispatcher.BeginInvoke((System.Action) (() =>
                                                                                                                                             {
                                                                                                                                                 UpdateText(Text);
                                                                                                                                             })));
            PreviewKeyDown += OnPreviewKeyDown;
            SetPreselectionCommand = new DelegateCommand<IAutoCompletable>(SetPreselection);
            DeleteSelectedItemCommand = new DelegateCommand( () =>
            {
                Text = string.Empty;
            });
            // Assigning AllowSort runs RefreshCollection, which assigns an empty PreselectionItems
            // even without an ItemsSource and so creates _view before any key or text handler uses
            // it.
            AllowSort = true;
            ToggleCommand = new DelegateCommand(() => { });
        }
        
        public ICommand ToggleCommand { get; }
        public ICommand DeleteSelectedItemCommand { get; private set; }
        public IEnumerable ExtraItemsSource
        {
            get { return (IEnumerable) GetValue(ExtraItemsSourceProperty); }
            set { SetValue(ExtraItemsSourceProperty, value); }
        }
        
        public ICommand SetPreselectionCommand { get; }

        public bool HasText
        {
            get { return (bool) GetValue(HasTextProperty); }
            set { SetValue(HasTextProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string Watermark
        {
            get { return (string) GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ObservableCollection<IAutoCompletable> PreselectionItems
        {
            get { return _preselectionItems; }
            // The same instance is ignored; any other value is announced and gets a fresh view
            // through RefreshView, and RefreshCollection always passes a new collection.
            set
            {
                if (Equals(value, _preselectionItems))
                {
                    return;
                }
                _preselectionItems = value;
                RaisePropertyChanged();
                RefreshView();
            }
        }

        public IAutoCompletable PreselectedItem
        {
            get { return _preselectedItem; }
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
            get { return _isOpen; }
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
            get { return _allowSort; }
            // No equality check: every assignment rebuilds the collection and its view, and
            // sorting is decided only when that view is created.
            set
            {
                _allowSort = value;
                RefreshCollection();
            }
        }
        
        public bool AllowClear
        {
            get { return (bool) GetValue(AllowClearProperty); }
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

            // HasText follows every change at once, unlike the throttled filtering in UpdateText.
            HasText = !string.IsNullOrEmpty(Text);
        }

        private void CollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshCollection();
        }

        private static void OnExtraItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as AutoCompleteTextBox)?.UpdateItemsSource(e.OldValue as IEnumerable, e.NewValue as IEnumerable);
        }

        private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as AutoCompleteTextBox)?.UpdateItemsSource(e.OldValue as IEnumerable, e.NewValue as IEnumerable);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Items that are not selectable are skipped; stepping before the first item leaves
            // CurrentItem null, which ends the loop and keeps the old PreselectedItem.
            if (e.Key == Key.Up)
            {
                _view.MoveCurrentToPrevious();
                var item = _view.CurrentItem as IAutoCompletable;
                while (item != null && !item.IsSelectable)
                {
                    _view.MoveCurrentToPrevious();
                    item = _view.CurrentItem as IAutoCompletable;
                }
                
                if (item != null && item.IsSelectable)
                { 
                    PreselectedItem = item;
                }
            }
            else if (e.Key == Key.Down)
            {
                _view.MoveCurrentToNext();
                var item = _view.CurrentItem as IAutoCompletable;
                while (item != null && !item.IsSelectable)
                {
                    _view.MoveCurrentToNext();
                    item = _view.CurrentItem as IAutoCompletable;
                }
                
                if (item != null && item.IsSelectable)
                { 
                    PreselectedItem = item;

                    // Only Down opens the list, so arrowing from a closed box shows it.
                    if (!IsOpen)
                    {
                        IsOpen = true;
                    }
                }
            } 
            else if (e.Key == Key.Return)
            {
                if (PreselectedItem != null && PreselectedItem.IsSelectable)
                {
                    SetPreselection(PreselectedItem);
                    SelectedItem = SelectedItem;
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Escape puts the text and preselection back to the committed SelectedItem,
                // dropping what was typed.
                if (SelectedItem is IAutoCompletable)
                {
                    SetPreselection((IAutoCompletable) SelectedItem);
                }
            }
        }

        private void RefreshCollection()
        {
            // Without ItemsSource the list is empty even when ExtraItemsSource is set.
            if (ItemsSource == null)
            {
                PreselectionItems = new ObservableCollection<IAutoCompletable>();
            }
            else
            {
                var left = ItemsSource.OfType<IAutoCompletable>();
                var right = ExtraItemsSource?.OfType<IAutoCompletable>();

                if (right != null)
                {
                    // Union drops items equal to earlier ones and keeps ItemsSource order first,
                    // so [A,B] with [B,C] gives [A,B,C].
                    PreselectionItems = new ObservableCollection<IAutoCompletable>(left.Union(right));
                }
                else
                {
                    var x = left;
                    PreselectionItems = new ObservableCollection<IAutoCompletable>(x);
                }
            }
        }

        private void RefreshView()
        {
            // A new collection yields a new default view whose SortDescriptions start empty, so
            // the Name sort is added only when AllowSort is true.
            var view = CollectionViewSource.GetDefaultView(PreselectionItems);
            if (AllowSort)
            {
                view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }
            // Carrying the filter over keeps the current typed filter in force when a source
            // change rebuilds the list.
            if (_view != null)
            {
                view.Filter = _view.Filter;
            }
            
            
            _view = view;
        }

        /// <summary>
        /// Setting SelectedItem fires OnSelectedItemChanged, which re-enters here with the same
        /// item; the reference check then fails, which stops the recursion.
        /// </summary>
        private void SetPreselection(IAutoCompletable autoCompletable)
        {
            if (autoCompletable != null)
            {
                PreselectedItem = autoCompletable;
                Text = PreselectedItem.Name;
                if (SelectedItem != PreselectedItem)
                {
                    SelectedItem = PreselectedItem;
                }
                // The whole name is selected so the next keystroke replaces it.
                CaretIndex = 0;
                SelectAll();
                IsOpen = false;
            }
            else
            {
                // Empties the text; the throttled UpdateText then sees empty text and clears
                // SelectedItem, PreselectedItem and the filter.
                DeleteSelectedItemCommand.Execute(null);
            }
        }

       /// <summary>
       /// CollectionChangedEventManager holds weak subscriptions; detaching from the old source
       /// means only the current sources trigger rebuilds, each call handling just the one property
       /// that changed.
       /// </summary>
       private void UpdateItemsSource(IEnumerable oldItemsSource, IEnumerable newItemsSource)
        {
            
            var collection1 = oldItemsSource as INotifyCollectionChanged;
            if (collection1 != null)
            {
                CollectionChangedEventManager.RemoveHandler(collection1, CollectionChange);
            }
            var collection2 = newItemsSource as INotifyCollectionChanged;
            if (collection2 != null)
            {
                CollectionChangedEventManager.AddHandler(collection2, CollectionChange);
            }
            RefreshCollection();
        }

        private void UpdateText(string text)
        {
            if (_view != null)
            {
                // reset the preselection when the text is cleared
                if (string.IsNullOrEmpty(text))
                {
                    SelectedItem = null;
                    PreselectedItem = null;
                    _view.Filter = null;
                    return;
                }
                else
                {
                    // This matches right after SetPreselection wrote the selected name, so
                    // committing closes the list and shows it unfiltered next time.
                    if (SelectedItem != null && ((IAutoCompletable) SelectedItem).Name == Text)
                    {
                        IsOpen = false;
                        _view.Filter = null;
                        return;
                    }

                    // skip a text contained in the multisearch array
                    if (((IAutoCompletable)SelectedItem)?.MultiSearch?.Contains(text) == true)
                    {
                        IsOpen = false;
                        _view.Filter = null;
                        return;
                    }
                    
                    // Matches a case-insensitive substring of Name or a whole MultiSearch entry:
                    // "ber" matches Name "Berlin" and entry "BER", but not entry "BERX".
                    var filter = text.ToLowerInvariant();
                    _view.Filter = o =>
                                  {
                                      var autoCompletable = o as IAutoCompletable;
                                      if (autoCompletable != null)
                                      {
                                          if (autoCompletable.Name.ToLowerInvariant().Contains(filter))
                                              return true;
                                          
                                          return autoCompletable.MultiSearch?.Select(p=>p.ToLowerInvariant()).Contains(filter) == true;
                                      }
                                      return false;
                                  };
                }
                // The first item of the filtered, sorted view becomes the preselection, or null
                // when nothing matches; the list opens either way.
                if (_view.MoveCurrentToPosition(0))
                {
                    PreselectedItem = _view.CurrentItem as IAutoCompletable;
                }
                else
                {
                    PreselectedItem = null;
                }
                IsOpen = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
