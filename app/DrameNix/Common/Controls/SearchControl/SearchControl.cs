/*
 * Search box with a result popup. Typing goes through SearchSection, which throttles the text and
 * calls OnFilter. OnFilter runs FilterCommand, reads SearchedItems straight after, selects the
 * first item that SelectSearchItemCommand accepts, and opens the popup only when there are
 * results. It may then hand an evaluation to SelectableEvaluationCommand and wait up to five
 * seconds, toggling NotifyEvaluation if that run is still current. Keyboard selection flows
 * through ChangeSelectedItem and SelectItemCommand, and Clear closes the popup and empties the
 * text, which after the throttle runs one more filter with an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using DrameNix.Common.Automation;
using JetBrains.Annotations;
using Prism.Commands;

namespace DrameNix.Common.Controls.SearchControl
{
    [TemplatePart(Name = "PART_SelectedItemsContainer", Type = typeof(ItemsControl))]
    public class SearchControl : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty SearchedItemDataTemplateProperty =
            DependencyProperty.Register(nameof(SearchedItemDataTemplate), typeof(DataTemplate), typeof(SearchControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SelectSearchItemCommandProperty =
            DependencyProperty.Register(nameof(SelectSearchItemCommand), typeof(ICommand), typeof(SearchControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FilterCommandProperty =
            DependencyProperty.Register(nameof(FilterCommand), typeof(ICommand), typeof(SearchControl), new PropertyMetadata(null));

        public static readonly DependencyProperty PopupHeightProperty =
            DependencyProperty.Register(nameof(PopupHeight), typeof(double), typeof(SearchControl), new PropertyMetadata(0D));

        public static readonly DependencyProperty PopupMaxHeightProperty =
            DependencyProperty.Register(nameof(PopupMaxHeight), typeof(double), typeof(SearchControl), new PropertyMetadata(120D));

        public static readonly DependencyProperty SearchedItemsProperty =
            DependencyProperty.Register(nameof(SearchedItems), typeof(IEnumerable), typeof(SearchControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SelectableEvaluationCommandProperty =
            DependencyProperty.Register(nameof(SelectableEvaluationCommand), typeof(ICommand), typeof(SearchControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(nameof(Watermark), typeof(string), typeof(SearchControl), new PropertyMetadata(null));

        private bool _isPopupOpen;
        private object _selectedItem;

        /// <summary>
        /// Cancellation source of the latest OnFilter run; each run cancels and replaces it, so an
        /// older run still waiting on its evaluation drops its result.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// Only a change of this flag carries meaning; its value by itself says nothing.
        /// </summary>
        private bool _notifyEvaluation;

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CustomGenericUiElementAutomationPeer(this);
        }

        public DataTemplate SearchedItemDataTemplate
        {
            get => (DataTemplate) GetValue(SearchedItemDataTemplateProperty);
            set => SetValue(SearchedItemDataTemplateProperty, value);
        }

        public ICommand SelectSearchItemCommand
        {
            get => (ICommand) GetValue(SelectSearchItemCommandProperty);
            set => SetValue(SelectSearchItemCommandProperty, value);
        }

        public ICommand FilterCommand
        {
            get => (ICommand) GetValue(FilterCommandProperty);
            set => SetValue(FilterCommandProperty, value);
        }

        public double PopupHeight
        {
            get => (double) GetValue(PopupHeightProperty);
            set => SetValue(PopupHeightProperty, value);
        }

        public double PopupMaxHeight
        {
            get => (double) GetValue(PopupMaxHeightProperty);
            set => SetValue(PopupMaxHeightProperty, value);
        }

        public IEnumerable SearchedItems
        {
            get => (IEnumerable) GetValue(SearchedItemsProperty);
            set => SetValue(SearchedItemsProperty, value);
        }

        public ICommand SelectableEvaluationCommand
        {
            get => (ICommand) GetValue(SelectableEvaluationCommandProperty);
            set => SetValue(SelectableEvaluationCommandProperty, value);
        }

        public string Watermark
        {
            get => (string) GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        /// <summary>
        /// Created in the constructor with a back reference to this control; it owns the typed
        /// text.
        /// </summary>
        public SearchSection SearchSection { get; set; }

        public SearchControl()
        {
            SearchSection = new SearchSection(this);

            // Clears after every selection attempt, even when SelectSearchItemCommand is missing
            // or refuses the item.
            SelectItemCommand = new DelegateCommand<object>(o =>
            {
                if (SelectSearchItemCommand != null && SelectSearchItemCommand.CanExecute(o))
                {
                    SelectSearchItemCommand.Execute(o);
                }

                Clear();
            });
        }

        /// <summary>
        /// Flipped after each finished evaluation, so anything bound to it sees a change.
        /// </summary>
        public bool NotifyEvaluation
        {
            get => _notifyEvaluation;
            set
            {
                if (value == _notifyEvaluation)
                {
                    return;
                }

                _notifyEvaluation = value;
                OnPropertyChanged();
            }
        }


        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Uses Equals, so an item that is equal but a distinct instance raises no change.
                if (Equals(value, _selectedItem))
                {
                    return;
                }

                _selectedItem = value;
                OnPropertyChanged();
            }
        }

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

        public ICommand SelectItemCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// SearchSection calls this on the dispatcher thread without awaiting it, so any exception
        /// stays on the returned task.
        /// </summary>
        public async Task OnFilter(string currentText)
        {
            if (FilterCommand != null)
            {
                _tokenSource?.Cancel();
                _tokenSource?.Dispose();
                _tokenSource = new CancellationTokenSource();

                // Kept in a local because _tokenSource may be replaced by a later call while this
                // one is awaiting.
                var localTokenSource = _tokenSource;

                // Assumes FilterCommand updates SearchedItems synchronously, because the list is
                // read right after; SearchedItems must not be null.
                FilterCommand.Execute(currentText);

                var items = SearchedItems.OfType<object>().ToList();

                // When results exist, the predicate calls SelectSearchItemCommand, so that command
                // must be set by then; with no results, the selection becomes null.
                SelectedItem = items.FirstOrDefault(i => SelectSearchItemCommand.CanExecute(i));

                IsPopupOpen = items.Any();

                // Evaluation runs only when there are results, a selection command and an
                // evaluator; the evaluator gets this run's token and must complete the Tcs to
                // report success.
                if (items.Any() && SelectSearchItemCommand != null && SelectableEvaluationCommand is ICommand command)
                {
                    var completionTask = new TaskCompletionSource<object>();

                    command.Execute(new ChippedSearchEvaluationParameter
                    {
                        Cts = localTokenSource,
                        Tcs = completionTask
                    });

                    // Waits for whichever comes first, the evaluator finishing or 5000 ms passing;
                    // WhenAny does not rethrow a faulted completion.
                    await Task.WhenAny(completionTask.Task, Task.Delay(5000));

                    // A timeout, or a newer run that cancelled this token, leaves the state
                    // untouched.
                    if (!localTokenSource.IsCancellationRequested && completionTask.Task.IsCompleted)
                    {
                        NotifyEvaluation = !NotifyEvaluation;

                        if (SelectedItem == null)
                        {
                            // Selectability may have changed with the evaluation, so a first pick
                            // that found nothing is retried.
                            SelectedItem = items.FirstOrDefault(i => SelectSearchItemCommand.CanExecute(i));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Moves the selection forward when next is true and back otherwise, wrapping around and
        /// skipping items that SelectSearchItemCommand rejects; next must be a boxed bool. E.g.
        /// with items A, B and C, A selected and B rejected, forward skips B to reach C, and
        /// backward wraps straight to C.
        /// </summary>
        public void ChangeSelectedItem(object next)
        {
            var items = SearchedItems.OfType<object>().ToList();

            // With nothing selected, the direction is ignored and the first acceptable item is
            // taken.
            if (SelectedItem == null)
            {
                SelectedItem = items.FirstOrDefault(i => SelectSearchItemCommand.CanExecute(i));

                return;
            }

            var nextBool = (bool) next;

            var oldIndex = items.IndexOf(SelectedItem);

            var newIndex = nextBool ? oldIndex + 1 : oldIndex - 1;

            do
            {
                if (newIndex == items.Count)
                {
                    newIndex = 0;
                }
                else if (newIndex < 0)
                {
                    newIndex = items.Count - 1;
                }

                // Coming back to the current item means no other item is acceptable, so the
                // selection stays; this stop relies on the current item being in the list.
                if (oldIndex == newIndex)
                {
                    return;
                }

                var item = items[newIndex];

                if (SelectSearchItemCommand.CanExecute(item))
                {
                    SelectedItem = item;
                    return;
                }

                newIndex = nextBool ? newIndex + 1 : newIndex - 1;
            } while (true);
        }

        /// <summary>
        /// Closes the popup, then empties the text; the emptied text triggers one more throttled
        /// filter through SearchSection, which may reopen the popup if the empty filter yields
        /// items.
        /// </summary>
        public void Clear()
        {
            IsPopupOpen = false;

            SearchSection.ClearText();
        }
    }
}
