/*
 * View model for the loading dialog used by chain steps that query data before the flow continues.
 * On load it takes the current step's parameter and, if the step supports queries, shows its
 * description and starts the query. When the query finishes it returns to the UI dispatcher and
 * either advances with the same parameter or closes and resets the chain. Steps without a query
 * are passed straight to the next one.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Threading;
using System.Windows.Input;
using DrameNix.Common;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationLoadDataViewModel : BindableBase, IButtonCreationLoadDataViewModel
    {
        private readonly IChainableService _chainableService;
        private readonly DispatcherProvider.IDispatcherProvider _dispatcherProvider;
        private ButtonCreationParameter _parameter;
        private string _description;

        private CancellationTokenSource _cancellationTokenSource;

        public ButtonCreationLoadDataViewModel(IChainableService chainableService, DispatcherProvider.IDispatcherProvider dispatcherProvider)
        {
            _chainableService = chainableService;
            _dispatcherProvider = dispatcherProvider;
            CloseCommand = new DelegateCommand(() =>
            {
                // Cancelling here makes a running query's continuation see the cancelled token and
                // reset the chain instead of advancing.
                _cancellationTokenSource?.Cancel();
                OnClosed?.Invoke(null);
            });
        }

        public ICommand CloseCommand { get; }
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        

        public void OnLoad()
        {
            _parameter = (ButtonCreationParameter)_chainableService.Current.GetParameter();
            var chainable = _chainableService.Current as IChainableWithQuery;
            if (chainable != null)
            {
                Description = chainable.Description;

                _cancellationTokenSource = new CancellationTokenSource();
                // The local copy ties the continuation to this query's token even after OnUnload
                // nulls the field or a later load replaces it.
                var localTokenSource = _cancellationTokenSource;
                chainable
                    .StartQueryAsync(_cancellationTokenSource)
                    .ContinueWith(r =>
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Advancing needs three things: the task ran to completion, the query
                            // returned true, and nothing was cancelled. A fault, a false result or
                            // a cancel each closes the dialog and resets the chain.
                            if (r.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && r.Result && !localTokenSource.IsCancellationRequested)
                            {
                                // _parameter is read into a local before the close, so clearing it
                                // in OnUnload cannot change what is passed on.
                                var tempParam = _parameter;
                                CloseCommand.Execute(null);
                                _chainableService.MoveNext(tempParam);
                            }
                            else
                            {
                                CloseCommand.Execute(null);
                                _chainableService.Reset();
                            }
                        }));
                    }, CancellationToken.None);
            }
            else
            {
                var tempParam = _parameter;
                CloseCommand.Execute(null);
                _chainableService.MoveNext(tempParam);
            }
        }

        public void OnUnload(object obj)
        {
            Description = string.Empty;
            _parameter = null;
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
        }

        public event Action<object> OnClosed;
    }
}
