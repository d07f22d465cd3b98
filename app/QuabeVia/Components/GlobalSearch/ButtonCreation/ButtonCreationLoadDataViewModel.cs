/*
 * Drives the shared loading view. On load it takes the current chainable; when that implements
 * IChainableWithQuery, it shows the description and runs the query. Then, on the UI dispatcher, it
 * moves the chain on with the parameter after success, or closes and resets the chain after
 * failure or cancellation. A chainable without a query is passed on straight away. The
 * cancellation source lives from OnLoad to OnUnload, and closing cancels it.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DispatcherProvider;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationLoadDataViewModel : BindableBase, IButtonCreationLoadDataViewModel
    {
        private readonly IChainableService _chainableService;
        private readonly IDispatcherProvider _dispatcherProvider;

        private ButtonCreationParameter _parameter;
        private string _description;
        /// <summary>
        /// Created in each OnLoad that runs a query and cancelled by CloseCommand and OnUnload;
        /// null when none has been created or after unload.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public ButtonCreationLoadDataViewModel(IChainableService chainableService,
                                               IDispatcherProvider dispatcherProvider)
        {
            _chainableService = chainableService;
            _dispatcherProvider = dispatcherProvider;

            CloseCommand = new DelegateCommand(() =>
            {
                _cancellationTokenSource?.Cancel();
                OnClosed?.Invoke(null);
            });
        }

        public ICommand CloseCommand { get; }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public void OnLoad()
        {
            _parameter = (ButtonCreationParameter)_chainableService.Current.GetParameter();
            var job = _chainableService.Current as IChainableWithQuery;

            if (job != null)
            {
                Description = job.Description;

                _cancellationTokenSource = new CancellationTokenSource();
                // The source is captured locally because OnUnload disposes and nulls the field;
                // the continuation checks this exact source.
                var localTokenSource = _cancellationTokenSource;
                // The continuation carries no token, so it also runs after a cancel and resets the
                // chain.
                job.StartQueryAsync(_cancellationTokenSource).ContinueWith((Task<bool> r) =>
                {
                    // The continuation is not tied to the UI thread, so the chain is moved only
                    // through the UI dispatcher.
                    _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Success needs all three: the task finished without fault or cancel, the
                        // query returned true, and no cancel was requested; e.g. a query that
                        // returns true after the view was closed still takes the reset branch.
                        if (r.Status == TaskStatus.RanToCompletion && r.Result && !localTokenSource.IsCancellationRequested)
                        {
                            // Copied before closing, because OnUnload sets _parameter to null.
                            var param = _parameter;
                            CloseCommand.Execute(null);
                            _chainableService.MoveNext(param);
                        }
                        else
                        {
                            // error
                            CloseCommand.Execute(null);
                            // Any failure, thrown exception or cancel ends the whole chain instead
                            // of moving back.
                            _chainableService.Reset();
                        }
                    }));
                },
                CancellationToken.None);
            }
            else
            {
                // A chainable without a query needs no loading, so the chain moves on at once.
                var param = _parameter;
                CloseCommand.Execute(null);
                _chainableService.MoveNext(param);
            }



        }

        public bool CanUnload()
        {
            return true;
        }

        public void OnUnload(object obj)
        {
            Description = string.Empty;
            _parameter = null;
            // Cancel before Dispose signals a running query to stop; the field is then cleared so
            // a later CloseCommand does not touch it.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
        }

        public event Action<object> OnClosed;
    }
}
