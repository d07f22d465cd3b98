/*
 * Collects socket objects for a monitor window, from live traffic or from an imported log, and
 * keeps two lists. _allItems holds every object added, and Items holds those that passed the
 * current filter, with descriptions refreshed through _descriptor. Live objects are timestamped on
 * arrival and added on the dispatcher thread. Pausing keeps new live objects out of Items while
 * still recording them. Unpausing or setting a filter rebuilds Items from _allItems.
 */
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.SocketObjectMonitor;

namespace QuabeVia.Components.SocketObjectMonitor
{
    public class SocketObjectMonitorService : BindableBase, ISocketObjectMonitorService
    {
        private readonly ISocketObjectMonitorView _monitorView;
        private readonly IDispatcherProvider _dispatcherProvider;

        private bool _isPaused;
        private SocketObjectMonitorView _window;

        /// <summary>
        /// Null here means no filtering, so every added object is shown.
        /// </summary>
        private IReflectionFunction _filter = ReflectionDefaultFunction.Instance;
        private readonly IBindableReflectionObjectDecriptor _descriptor;
        private IList<IReflectionObject> _allItems = new List<IReflectionObject>();
        private ObservableCollection<IReflectionObject> _items;

        public SocketObjectMonitorService(ISocketObjectMonitorView monitorView,
            IDispatcherProvider dispatcherProvider)
        {
            _monitorView = monitorView;
            _dispatcherProvider = dispatcherProvider;

            Items = new ObservableCollection<IReflectionObject>();

            _descriptor = ReflectionObjectExtensions.GetSocketObjectDescriptor();
            Descriptors = new ObservableCollection<IBindableReflectionObjectDecriptor>
            {
                _descriptor
            };
            // Re-runs _descriptor's description on every item currently in Items.
            UpdateDescriptorCommand = new DelegateCommand<IBindableReflectionObjectDecriptor>(d =>
            {
                foreach (var item in Items)
                {
                    _descriptor.RefreshDescription(item, string.Empty);
                }
            });
            // The parameter's text must parse as a bool, "True" or "False" in any case. Other text
            // makes bool.Parse throw, and a null parameter throws at ToString. Each descriptor's
            // check status is set, then the visible items are refreshed.
            ToggleDescriptorCommand = new DelegateCommand<object>(o =>
            {
                foreach (var d in Descriptors)
                {
                    d.SetCheckStatus(bool.Parse(o.ToString()));

                    foreach (var item in Items)
                    {
                        _descriptor.RefreshDescription(item, string.Empty);
                    }
                }
            });

            DeleteAllCommand = new DelegateCommand(DeleteAll);
            ImportCommand = new DelegateCommand(() =>
            {
                OpenFileDialog openLogFileDialog = new OpenFileDialog
                {
                    Multiselect = false,
                    Filter = "Log files|*.log;*.txt|All files|*.*",
                    FilterIndex = 0
                };

                // ShowDialog returns a nullable bool; only an explicit confirmation continues.
                if (openLogFileDialog.ShowDialog().GetValueOrDefault())
                {
                    // Pausing keeps live objects out of Items while the imported log is shown, and
                    // DeleteAll clears both lists so only the file's contents remain. ignorePause
                    // lets the imported objects through. Live objects still land in _allItems and
                    // appear once IsPaused is set back to false.
                    IsPaused = true;
                    DeleteAll();

                    using (var reader = new SocketObjectReader(openLogFileDialog.FileName))
                    {
                        IEnumerable<SocketObjectWrapper> wrappers = reader.ReadAll();

                        foreach (SocketObjectWrapper w in wrappers)
                        {
                            AddSocketObject(w.SocketObject, w.Timestamp, true);
                        }
                    }
                }
            });
        }

        public bool IsEnabled { get; set; }

        public void DeleteAll()
        {
            _allItems.Clear();
            Items.Clear();
        }

        public void ReceivingSocketObject(SocketObject so)
        {
            // The time is taken on the receiving thread before the dispatcher hop, so the stamp
            // reflects arrival rather than when the UI thread runs the add.
            DateTime timestamp = DateTime.Now;

            _dispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
            {
                AddSocketObject(so, timestamp);
            }));
        }

        /// <summary>
        /// The first call casts the injected view to the concrete window, binds its view model to
        /// this service and shows it. Later calls unhide that same window, which hides itself
        /// instead of closing.
        /// </summary>
        public void TryOpen()
        {
            if (_window == null)
            {
                _window = (SocketObjectMonitorView)_monitorView;
                _window.ViewModel.Init(this);
                _window.Show();
            }
            else
            {
                _window.Visibility = System.Windows.Visibility.Visible;
                _window.Focus();
            }

            IsEnabled = true;
        }

        private void AddSocketObject(SocketObject so, DateTime timestamp, bool ignorePause = false)
        {
            var reflectionObject = so.Convert(timestamp);
            _allItems.Add(reflectionObject);

            // Imported objects pass while paused, and live ones pass only when not paused; in both
            // cases the filter then decides.
            if (IsPaused == false | ignorePause == true)
            {
                if (_filter == null || _filter.Execute(reflectionObject))
                {
                    Items.Add(reflectionObject);
                    _descriptor.RefreshDescription(reflectionObject, string.Empty);
                }
            }
        }

        #region Properties: public

        public ObservableCollection<IReflectionObject> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// A non-null filter replaces Items with a new collection of the matching objects from
        /// _allItems. Null keeps the current Items and lets later objects through unfiltered.
        /// </summary>
        public void SetFilter(IReflectionFunction filter)
        {
            _filter = filter;

            if (_filter != null)
            {
                IEnumerable<IReflectionObject> filtered = _allItems.Where(i => _filter.Execute(i));
                Items = new ObservableCollection<IReflectionObject>(filtered);
                foreach (var item in Items)
                {
                    _descriptor.RefreshDescription(item, string.Empty);
                }
            }
        }

        public bool IsPaused
        {
            get => _isPaused;
            set
            {
                // Only a change to false reapplies the filter, so objects recorded during the
                // pause appear then.
                if(SetProperty(ref _isPaused, value) && !value)
                {
                    SetFilter(_filter);
                }
            }
        }

        public ObservableCollection<IBindableReflectionObjectDecriptor> Descriptors { get; set; }
        public ICommand UpdateDescriptorCommand { get; }
        public ICommand ToggleDescriptorCommand { get; }
        public ICommand DeleteAllCommand { get; }
        public ICommand ImportCommand { get; }

        #endregion Properties: public
    }
}
