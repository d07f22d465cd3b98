/*
 * Lets the user pick items by typing. Text from an embedded search section is filtered into
 * SearchedItems and shown in a popup, and a picked item is added to the bound SelectedItems
 * collection, where it appears as a chip. InnerSelectedItems mirrors SelectedItems and keeps the
 * ChippedSearchSection as its last element, so the chips and the text entry render in one items
 * container. ChippedSearchSection throttles typed text and calls OnFilter on the dispatcher.
 * OnFilter runs FilterCommand, opens the popup, and can wait for SelectableEvaluationCommand
 * before highlighting the first selectable item. Items are added and removed through Add and
 * Remove methods found by reflection on SelectedItems, and that collection's change notifications
 * then update InnerSelectedItems.
 */
using DrameNix.Common.Automation;
using JetBrains.Annotations;
using DrameNix.Contracts;
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrameNix.Common.Controls.ChippedSearchControl;

/// <summary>
/// The template may supply an ItemsControl with this name; the selected-item DataTemplate is
/// registered in its resources, keyed by the template's DataType.
/// </summary>
[TemplatePart(Name = "PART_SelectedItemsContainer", Type = typeof(ItemsControl))]
public class ChippedSearchControl : Control, INotifyPropertyChanged
{
    public static readonly DependencyProperty SelectedItemsProperty;
    public static readonly DependencyProperty SelectedItemDataTemplateProperty;
    public static readonly DependencyProperty SearchedItemDataTemplateProperty;
    public static readonly DependencyProperty SelectSearchItemCommandProperty;
    public static readonly DependencyProperty FilterCommandProperty;
    public static readonly DependencyProperty ExecuteCommandProperty;
    public static readonly DependencyProperty ExecuteCommandParameterProperty;
    public static readonly DependencyProperty PopupHeightProperty;
    public static readonly DependencyProperty PopupMaxHeightProperty;
    public static readonly DependencyProperty SearchedItemsProperty;
    public static readonly DependencyProperty SelectableEvaluationCommandProperty;
    public static readonly DependencyProperty WatermarkProperty;
    public static readonly DependencyProperty WatermarkHorizontalContentAlignmentProperty;
    public static readonly DependencyProperty TextBoxWidthProperty;
    public static readonly DependencyProperty SearchEnabledProperty;
    /// <summary>
    /// Holds the selected items plus the ChippedSearchSection as the final element; new items are
    /// inserted just before that last slot.
    /// </summary>
    private ObservableCollection<object> _innerSelectedItems;
    private ItemsControl PART_SelectedItemsContainer;
    /// <summary>
    /// Created once in the constructor and placed in InnerSelectedItems as the text-entry element;
    /// it keeps a reference back to this control to trigger filtering.
    /// </summary>
    public readonly ChippedSearchSection ChippedSearchSection;
    private bool _isPopupOpen;
    private object _selectedItem;
    /// <summary>
    /// Replaced on each OnFilter call; cancelling the previous source marks older filter runs as
    /// stale, so their late evaluation results are ignored.
    /// </summary>
    private CancellationTokenSource _tokenSource;
    /// <summary>
    /// Toggled rather than set after each completed evaluation, so every completion raises
    /// PropertyChanged for NotifyEvaluation whatever its current value.
    /// </summary>
    private bool _notifyEvaluation;

    /// <summary>
    /// Only SelectedItems and SelectedItemDataTemplate get change callbacks; the other properties
    /// are read when the code next uses them.
    /// </summary>
    static ChippedSearchControl()
    {
        SelectedItemsProperty = DependencyProperty.Register(name: "SelectedItems",
            propertyType: typeof(IEnumerable),
            ownerType: typeof(ChippedSearchControl),
            typeMetadata: new PropertyMetadata(defaultValue: null,
                propertyChangedCallback: OnSelectedItemsValueChanged));

        SelectedItemDataTemplateProperty = DependencyProperty.Register(name: "SelectedItemDataTemplate",
            propertyType: typeof(DataTemplate),
            ownerType: typeof(ChippedSearchControl),
            typeMetadata: new PropertyMetadata(defaultValue: null,
                propertyChangedCallback: OnSelectedItemDataTemplateChanged));

        SearchedItemDataTemplateProperty = DependencyProperty.Register(name: "SearchedItemDataTemplate",
            propertyType: typeof(DataTemplate),
            ownerType: typeof(ChippedSearchControl));

        SelectSearchItemCommandProperty = DependencyProperty.Register(name: "SelectSearchItemCommand",
            propertyType: typeof(ICommand),
            ownerType: typeof(ChippedSearchControl));

        FilterCommandProperty = DependencyProperty.Register(name: "FilterCommand",
            propertyType: typeof(ICommand),
            ownerType: typeof(ChippedSearchControl));

        ExecuteCommandProperty = DependencyProperty.Register(name: "ExecuteCommand",
            propertyType: typeof(ICommand),
            ownerType: typeof(ChippedSearchControl));

        ExecuteCommandParameterProperty = DependencyProperty.Register(name: "ExecuteCommandParameter",
            propertyType: typeof(object),
            ownerType: typeof(ChippedSearchControl));

        PopupHeightProperty = DependencyProperty.Register(name: "PopupHeight",
            propertyType: typeof(double),
            ownerType: typeof(ChippedSearchControl),
            typeMetadata: new PropertyMetadata(defaultValue: 0.0));

        PopupMaxHeightProperty = DependencyProperty.Register(name: "PopupMaxHeight",
            propertyType: typeof(double),
            ownerType: typeof(ChippedSearchControl),
            typeMetadata: new PropertyMetadata(defaultValue: 120.0));

        SearchedItemsProperty = DependencyProperty.Register(name: "SearchedItems",
            propertyType: typeof(IEnumerable),
            ownerType: typeof(ChippedSearchControl),
            typeMetadata: new PropertyMetadata(defaultValue: null));

        SelectableEvaluationCommandProperty = DependencyProperty.Register(name: "SelectableEvaluationCommand",
            propertyType: typeof(ICommand),
            ownerType: typeof(ChippedSearchControl));

        WatermarkProperty = DependencyProperty.Register(name: "Watermark",
            propertyType: typeof(string),
            ownerType: typeof(ChippedSearchControl));

        WatermarkHorizontalContentAlignmentProperty = DependencyProperty.Register(name: "WatermarkHorizontalContentAlignment",
            propertyType: typeof(HorizontalAlignment),
            ownerType: typeof(ChippedSearchControl),
            typeMetadata: new PropertyMetadata(defaultValue: HorizontalAlignment.Left));

        // Typed as string with the text "Auto" as default, not as a double length.
        TextBoxWidthProperty = DependencyProperty.Register(name: "TextBoxWidth",
            propertyType: typeof(string),
            ownerType: typeof(ChippedSearchControl),
            typeMetadata: new PropertyMetadata(defaultValue: "Auto"));

        SearchEnabledProperty = DependencyProperty.Register(name: "SearchEnabled",
            propertyType: typeof(bool),
            ownerType: typeof(ChippedSearchControl),
            typeMetadata: new PropertyMetadata(defaultValue: false));
    }

    #region SelectedItem handle
    /// <summary>
    /// Forwards SelectedItems changes to the instance, so the collection subscription moves from
    /// the old value to the new one.
    /// </summary>
    private static void OnSelectedItemsValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ChippedSearchControl chippedSearchControl)
        {
            chippedSearchControl.UpdateSelectedItemsValue(oldSelectedItems: e.OldValue as IEnumerable,
                newSelectedItems: e.NewValue as IEnumerable);
        }
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new CustomGenericUiElementAutomationPeer(owner: this);
    }

    public IEnumerable SelectedItems
    {
        get => (IEnumerable)GetValue(dp: SelectedItemsProperty);
        set => SetValue(dp: SelectedItemsProperty, value: value);
    }
    #endregion

    #region SelectedItemDataTemplate handle
    /// <summary>
    /// Forwards template changes so the container's resource entry for the chip DataType is
    /// swapped.
    /// </summary>
    private static void OnSelectedItemDataTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ChippedSearchControl chippedSearchControl)
        {
            chippedSearchControl.UpdateSelectedItemDataTemplateChanged(oldDataTemplate: e.OldValue as DataTemplate,
                newDataTemplate: e.NewValue as DataTemplate);
        }
    }

    public DataTemplate SelectedItemDataTemplate
    {
        get => (DataTemplate)GetValue(dp: SelectedItemDataTemplateProperty);
        set => SetValue(dp: SelectedItemDataTemplateProperty, value: value);
    }
    #endregion

    #region SearchedItemDataTemplate handle
    public DataTemplate SearchedItemDataTemplate
    {
        get => (DataTemplate)GetValue(dp: SearchedItemDataTemplateProperty);
        set => SetValue(dp: SearchedItemDataTemplateProperty, value: value);
    }
    #endregion

    #region SelectSearchItemCommand handle
    public ICommand SelectSearchItemCommand
    {
        get => (ICommand)GetValue(dp: SelectSearchItemCommandProperty);
        set => SetValue(dp: SelectSearchItemCommandProperty, value: value);
    }
    #endregion

    #region FilterCommand handle
    public ICommand FilterCommand
    {
        get => (ICommand)GetValue(dp: FilterCommandProperty);
        set => SetValue(dp: FilterCommandProperty, value: value);
    }
    #endregion

    #region ExecuteCommand handle
    public ICommand ExecuteCommand
    {
        get => (ICommand)GetValue(dp: ExecuteCommandProperty);
        set => SetValue(dp: ExecuteCommandProperty, value: value);
    }
    #endregion

    #region ExecuteCommandParameter handle
    public object ExecuteCommandParameter
    {
        get => GetValue(dp: ExecuteCommandParameterProperty);
        set => SetValue(dp: ExecuteCommandParameterProperty, value: value);
    }
    #endregion

    #region PopupHeight handle
    public double PopupHeight
    {
        get => (double)GetValue(dp: PopupHeightProperty);
        set => SetValue(dp: PopupHeightProperty, value: value);
    }
    #endregion

    #region PopupMaxHeight handle
    public double PopupMaxHeight
    {
        get => (double)GetValue(dp: PopupMaxHeightProperty);
        set => SetValue(dp: PopupMaxHeightProperty, value: value);
    }
    #endregion

    #region SearchedItems handle
    public IEnumerable SearchedItems
    {
        get => (IEnumerable)GetValue(dp: SearchedItemsProperty);
        set => SetValue(dp: SearchedItemsProperty, value: value);
    }
    #endregion

    #region SelectableEvaluationCommand handle
    public ICommand SelectableEvaluationCommand
    {
        get => (ICommand)GetValue(dp: SelectableEvaluationCommandProperty);
        set => SetValue(dp: SelectableEvaluationCommandProperty, value: value);
    }
    #endregion

    #region Watermark handle
    public string Watermark
    {
        get => (string)GetValue(dp: WatermarkProperty);
        set => SetValue(dp: WatermarkProperty, value: value);
    }
    #endregion

    #region WatermarkHorizontalContentAlignment handle
    public HorizontalAlignment WatermarkHorizontalContentAlignment
    {
        get => (HorizontalAlignment)GetValue(dp: WatermarkHorizontalContentAlignmentProperty);
        set => SetValue(dp: WatermarkHorizontalContentAlignmentProperty, value: value);
    }
    #endregion

    #region TextBoxWidth handle
    public string TextBoxWidth
    {
        get => (string)GetValue(dp: TextBoxWidthProperty);
        set => SetValue(dp: TextBoxWidthProperty, value: value);
    }
    #endregion

    #region SearchEnabled handle
    /// <summary>
    /// Registered as bool but exposed as string, so the value is converted in both directions.
    /// </summary>
    public string SearchEnabled
    {
        // Returns "True" or "False" from bool.ToString. The setter makes null false and throws
        // FormatException for text Convert.ToBoolean can't parse.
        get => GetValue(dp: SearchEnabledProperty)?.ToString();
        set => SetValue(dp: SearchEnabledProperty, value: Convert.ToBoolean(value));
    }
    #endregion

    #region Construction
    public ChippedSearchControl()
    {
        ChippedSearchSection = new ChippedSearchSection(searchControl: this);

        // Adds a picked search result to SelectedItems, but only when SelectSearchItemCommand
        // exists and accepts the item. SelectSearchItemCommand runs only after the add was
        // invoked. Text and popup are cleared in every case, even when the item is refused.
        InnerSelectItemCommand = new DelegateCommand<object>(o =>
        {
            if (SelectSearchItemCommand != null &&
                SelectSearchItemCommand.CanExecute(parameter: o))
            {
                // Takes the first public method named Add with exactly one parameter, so any
                // collection type with such a method works. With no SelectedItems or no such
                // method, nothing is added and the command doesn't execute.
                var addMethod = SelectedItems?.GetType().GetMethods()
                    .FirstOrDefault(predicate: d => d.Name == "Add" && d.GetParameters().Length == 1);

                if (addMethod != null)
                {
                    addMethod.Invoke(obj: SelectedItems, parameters: new[] {o});
                    SelectSearchItemCommand.Execute(parameter: o);
                }
            }

            Clear();
        });
    }

#region Inner handle selected items
    /// <summary>
    /// Bound by the template in place of SelectedItems. Replacing the whole collection raises
    /// PropertyChanged, while item changes raise the collection's own events.
    /// </summary>
    public ObservableCollection<object> InnerSelectedItems
    {
        get => _innerSelectedItems;
        set
        {
            if (Equals(objA: value, objB: _innerSelectedItems))
                return;
            _innerSelectedItems = value;
            OnPropertyChanged();
        }
    }
#endregion

#region Inner handle evaluation notification
    public bool NotifyEvaluation
    {
        get => _notifyEvaluation;
        set
        {
            if (value == _notifyEvaluation)
                return;
            _notifyEvaluation = value;
            OnPropertyChanged();
        }
    }
#endregion

#region Inner handle SelectedItem
    /// <summary>
    /// The highlighted entry among the search results. ChangeSelectedItem moves it and OnFilter
    /// presets it; it is separate from SelectedItems.
    /// </summary>
    public object SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (Equals(objA: value, objB: _selectedItem))
                return;
            _selectedItem = value;
            OnPropertyChanged();
        }
    }
#endregion

#region Inner handle popup
    /// <summary>
    /// Opened only by OnFilter when the results are non-empty, and closed by Clear.
    /// </summary>
    public bool IsPopupOpen
    {
        get => _isPopupOpen;
        set
        {
            if (_isPopupOpen != value)
            {
                _isPopupOpen = value;
                OnPropertyChanged();
            }
        }
    }
#endregion
    #endregion

    #region Inner commands
    public ICommand InnerSelectItemCommand { get; }
    #endregion

    #region Event handle
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the property name, so the setters above call this without
    /// arguments.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(sender: this, e: new PropertyChangedEventArgs(propertyName: propertyName));
    }
    #endregion

    /// <summary>
    /// Registers SelectedItemDataTemplate as an implicit template for its DataType, so chips of
    /// that type use it. A template without a DataType is not registered.
    /// </summary>
    public override void OnApplyTemplate()
    {
        PART_SelectedItemsContainer = GetTemplateChild(childName: nameof(PART_SelectedItemsContainer)) as ItemsControl;

        if (PART_SelectedItemsContainer != null &&
            SelectedItemDataTemplate != null &&
            SelectedItemDataTemplate.DataType != null)
        {
            PART_SelectedItemsContainer.Resources.Add(
                key: new DataTemplateKey(dataType: SelectedItemDataTemplate.DataType),
                value: SelectedItemDataTemplate);
        }

        base.OnApplyTemplate();
    }

    /// <summary>
    /// Moves the CollectionChanged handler from the old collection to the new one and rebuilds
    /// InnerSelectedItems from the new items. A new value that doesn't raise change notifications,
    /// including null, leaves InnerSelectedItems as it was.
    /// </summary>
    private void UpdateSelectedItemsValue(IEnumerable oldSelectedItems, IEnumerable newSelectedItems)
    {
        if (oldSelectedItems is INotifyCollectionChanged notifyCollectionChangedOld)
        {
            notifyCollectionChangedOld.CollectionChanged -= SelectedItemsCollectionChanged;
        }

        if (newSelectedItems is INotifyCollectionChanged notifyCollectionChangedNew)
        {
            notifyCollectionChangedNew.CollectionChanged += SelectedItemsCollectionChanged;

            // For SelectedItems [A, B], InnerSelectedItems becomes [A, B, section], so the text
            // entry follows the existing chips.
            InnerSelectedItems = new ObservableCollection<object>(collection: newSelectedItems.OfType<object>());
            InnerSelectedItems.Add(item: ChippedSearchSection);

            Clear();
        }
    }

    /// <summary>
    /// Before the template is applied the container is null and nothing happens; OnApplyTemplate
    /// registers the current template later. When the old and new templates share a non-null
    /// DataType, the entry is overwritten in place, because Add on an existing key would throw.
    /// Otherwise the old key is removed and the new key added.
    /// </summary>
    private void UpdateSelectedItemDataTemplateChanged(DataTemplate oldDataTemplate, DataTemplate newDataTemplate)
    {
        if (PART_SelectedItemsContainer != null)
        {
            if (oldDataTemplate != null &&
                newDataTemplate != null &&
                oldDataTemplate.DataType == newDataTemplate.DataType &&
                oldDataTemplate.DataType != null)
            {
                PART_SelectedItemsContainer.Resources[key: new DataTemplateKey(dataType: newDataTemplate.DataType)] =
                    newDataTemplate;
            }
            else
            {
                if (oldDataTemplate != null &&
                    oldDataTemplate.DataType != null)
                {
                    PART_SelectedItemsContainer.Resources.Remove(key: new DataTemplateKey(dataType: oldDataTemplate.DataType));
                }

                if (newDataTemplate != null &&
                    newDataTemplate.DataType != null)
                {
                    PART_SelectedItemsContainer.Resources.Add(
                        key: new DataTemplateKey(dataType: newDataTemplate.DataType),
                        value: newDataTemplate);
                }
            }
        }
    }

    /// <summary>
    /// Keeps InnerSelectedItems in step with the bound collection.
    /// </summary>
    private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var i in e.NewItems)
                {
                    // Inserting at Count - 1 keeps the search section last: with [A, section],
                    // adding B gives [A, B, section].
                    InnerSelectedItems.Insert(index: InnerSelectedItems.Count - 1, item: i);
                }

                // Resets the typed text and closes the popup once new chips appear.
                Clear();
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (var i in e.OldItems)
                {
                    // Items that were never mirrored are skipped.
                    if (InnerSelectedItems.Contains(item: i))
                    {
                        InnerSelectedItems.Remove(item: i);
                    }
                }

                break;

            case NotifyCollectionChangedAction.Reset:
                // A Reset, such as clearing an ObservableCollection, drops every chip but keeps
                // the search section.
                InnerSelectedItems = new ObservableCollection<object> {ChippedSearchSection};
                break;

            // Replace and Move are not mirrored into InnerSelectedItems.
            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Runs on the dispatcher for each throttled text change and does nothing without
    /// FilterCommand. SearchedItems is read right after FilterCommand returns, so only results it
    /// set synchronously open the popup.
    /// </summary>
    public async Task OnFilter(string currentText)
    {
        if (FilterCommand != null)
        {
            // Cancelling the previous source flags any earlier call still awaiting evaluation, so
            // its results are dropped. The local copy lets this call test its own source after the
            // await, even if a newer call has replaced the field.
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = new CancellationTokenSource();

            var localTokenSource = _tokenSource;

            FilterCommand.Execute(parameter: currentText);

            var source = SearchedItems.OfType<object>().ToList();
            IsPopupOpen = source.Any();

            if (SelectSearchItemCommand != null && 
                 SelectableEvaluationCommand is { } evaluationCommand)
            {
                // The evaluation handler receives the search text, the cancellation source and a
                // TaskCompletionSource that it should complete when done.
                var completionTask = new TaskCompletionSource<object>();

                var chippedSearchEvaluationParameter = new ChippedSearchEvaluationParameter
                {
                    Cts = localTokenSource,
                    Tcs = completionTask,
                    SearchText = currentText
                };

                evaluationCommand.Execute(parameter: chippedSearchEvaluationParameter);

                // Waits at most 5000 ms. A handler that hasn't completed by then has its result
                // ignored, because the check below requires a completed task.
                await Task.WhenAny(
                    completionTask.Task,
                    Task.Delay(millisecondsDelay: 5000));

                // Only the newest finished evaluation re-reads the results, toggles
                // NotifyEvaluation and, when nothing is highlighted yet, highlights the first item
                // SelectSearchItemCommand accepts.
                if (false == localTokenSource.IsCancellationRequested &&
                    true == completionTask.Task.IsCompleted)
                {
                    var selectableItems = SearchedItems.OfType<object>().ToList();
                    IsPopupOpen = selectableItems.Any();

                    NotifyEvaluation = !NotifyEvaluation;

                    if (SelectedItem == null)
                    {
                        SelectedItem =
                            selectableItems.FirstOrDefault(predicate: i => SelectSearchItemCommand.CanExecute(parameter: i));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the highlight to the next item (next is true) or the previous one that
    /// SelectSearchItemCommand accepts, wrapping around both ends. With no highlight, it picks the
    /// first acceptable item instead. next must be a boxed bool, or the cast throws.
    /// </summary>
    public void ChangeSelectedItem(object next)
    {
        var source = SearchedItems.OfType<object>().ToList();

        if (SelectedItem == null)
        {
            SelectedItem = source.FirstOrDefault(predicate: i => SelectSearchItemCommand.CanExecute(parameter: i));
            return;
        }

        var isForwardMove = (bool)next;
        var initialCurrentPosition = source.IndexOf(item: SelectedItem);
        var currentPosition = isForwardMove ? initialCurrentPosition + 1 : initialCurrentPosition - 1;
        var steps = 0;

        // Example: with items a, b, c, d, the highlight on c and only a accepted, a forward move
        // visits d, wraps to a and selects it. If nothing were accepted, it would stop on
        // returning to c.
        for (;;)
        {
            if (currentPosition == source.Count)
            {
                currentPosition = 0;
            }
            else if (currentPosition < 0)
            {
                currentPosition = source.Count - 1;
            }

            // The step count ends the loop when the highlight is not in SearchedItems (IndexOf
            // gives -1) and no item qualifies. An empty list ends it on the first pass.
            if (initialCurrentPosition == currentPosition || steps++ >= source.Count)
            {
                break;
            }

            var item = source[index: currentPosition];

            if (SelectSearchItemCommand.CanExecute(parameter: item))
            {
                SelectedItem = item;
                break;
            }

            currentPosition = isForwardMove ? currentPosition + 1 : currentPosition - 1;
        }
    }

    /// <summary>
    /// Marks the item selectable again, then removes it through the first one-parameter Remove
    /// found by reflection; the collection's change notification then removes the chip. The
    /// argument must implement IAutoCompletable, and IsSelectable is set even when no Remove is
    /// found.
    /// </summary>
    public void RemoveLastSelectedItem(object o)
    {
        var chippedSearchSectionItem = (IAutoCompletable)o;

        chippedSearchSectionItem.IsSelectable = true;

        var method = SelectedItems?.GetType().GetMethods().FirstOrDefault(predicate: d =>
            d.Name == "Remove" && d.GetParameters().Length == 1);

        method?.Invoke(obj: SelectedItems, parameters: new[] {o});
    }

    /// <summary>
    /// Emptying the text queues a throttled OnFilter with an empty string, but only when the text
    /// was not already empty.
    /// </summary>
    public void Clear()
    {
        IsPopupOpen = false;
        ChippedSearchSection.ClearText();
    }
}
