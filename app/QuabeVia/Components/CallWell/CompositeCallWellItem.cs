/*
 * Shows several connections on one device as a single call well that pages through them one at a
 * time. Only connections that are ready for the call well are displayed. Initialise builds the
 * display list and the selection, keeping the previous composite's selection when it is still
 * shown. UpdateIsReady adds connections of certain types that become ready later. CalculateIndex
 * derives the paging flags and readiness from the display list and the selection, then pushes the
 * item to the CloudHub service; after each rebuild it is queued on the dispatcher.
 */
using C9CallTypes.Composite.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Contracts;
using C9CloudHub.Elements.CallWells;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using C9Logging.Contracts;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CallTypes.Hoot.Connection;
using C9CallTypes.ShoutDown.Connection;
using C9CallTypes.CloudDialTone.Connection;

namespace QuabeVia.Components.CallWell
{
    public class CompositeCallWellItem : CallWellItemBase, ICompositeCallWellItem
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ICloudHubService _cloudHubService;
        private readonly ITaskFactory _taskFactory;
        private int _currentIndex;
        private bool _hasPrevious;
        private bool _hasNext;
        private bool _hasMultiple;
        private IConnection _selectedItem;
        private ObservableCollection<IConnection> _callWellDisplayItems;
        /// <summary>
        /// Ready flag per connection. It is created in Initialise, so UpdateIsReady needs
        /// Initialise to have run first.
        /// </summary>
        private Dictionary<IConnection, bool> _readyDictionary;

        public CompositeCallWellItem(ILogService logService,
                                     IList<IConnection> items,
                                     AudioDeviceTarget device,
                                     IDispatcherProvider dispatcherProvider,
                                     ICloudHubService cloudHubService,
                                     ITaskFactory taskFactory) : base(logService, device)
        {
            _dispatcherProvider = dispatcherProvider;
            _cloudHubService = cloudHubService;
            _taskFactory = taskFactory;
            // Copies the list, so later changes to the caller's list do not change the items.
            Items = new List<IConnection>(items);
            // The command parameter is a string parsed by Convert.ToBoolean, so "True" moves
            // forward and "False" moves back.
            UpdateSelectedItemCommand = new DelegateCommand<string>((t) => UpdateSelectedItem(Convert.ToBoolean(t)));
        }

        public void UpdateSelectedItem(bool next)
        {
            var index = next ? _currentIndex + 1 : _currentIndex - 1;
            // Steps out of range are ignored. From index 0, a previous request asks for -1,
            // ElementAtOrDefault gives null, and the selection stays.
            if (CallWellDisplayItems.ElementAtOrDefault(index) == null)
            {
                return;
            }
            SelectedItem = CallWellDisplayItems[index];
            // Runs synchronously here, unlike the dispatcher-queued calls after rebuilds.
            CalculateIndex();
        }

        public List<IConnection> Items { get; }

        public ICommand UpdateSelectedItemCommand { get; }

        public ObservableCollection<IConnection> CallWellDisplayItems
        {
            get => _callWellDisplayItems;
            set => SetProperty(ref _callWellDisplayItems, value);
        }

        public IConnection SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        private int _displayNumber;
        public int DisplayNumber
        {
            get => _displayNumber;
            set => SetProperty(ref _displayNumber, value);
        }

        public bool HasPrevious
        {
            get => _hasPrevious;
            set => SetProperty(ref _hasPrevious, value);
        }

        public bool HasNext
        {
            get => _hasNext;
            set => SetProperty(ref _hasNext, value);
        }

        public bool HasMultiple
        {
            get => _hasMultiple;
            set => SetProperty(ref _hasMultiple, value);
        }
        public int CurrentIndex
        {
            get => _currentIndex;
            set
            {
                _currentIndex = value;
                // DisplayNumber is one-based, e.g. index 2 shows as 3.
                DisplayNumber = value + 1;
            }
        }

        public override void Initialise(ICallWellItem previousItem)
        {
            // Readiness is read once per connection here; later changes arrive through
            // UpdateIsReady.
            _readyDictionary = Items.ToDictionary(k => k, v => v.Underlying.GetIsReadyForCallWell());
            CallWellDisplayItems = new ObservableCollection<IConnection>(Items.Where(i => _readyDictionary[i]));

            // When the previous item is this same item, the selection resets to the first
            // displayed item.
            if (previousItem is CompositeCallWellItem compositeCallWellItem && compositeCallWellItem != this)
            {
                SelectedItem = CallWellDisplayItems.Contains(compositeCallWellItem.SelectedItem) ? compositeCallWellItem.SelectedItem : CallWellDisplayItems.FirstOrDefault();
            }
            else
            {
                SelectedItem = CallWellDisplayItems.FirstOrDefault();
            }

            // Queued through the dispatcher, so the index and flags lag behind the new selection
            // until the queued call runs.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => CalculateIndex()));
            QuickReleaseToolTip = Items.Count == 1 ? "Release call" : "Release all calls";
        }

        public override string ArIdentifier => SelectedItem?.ArIdentifier;

        public override void UpdateIsReady(IConnectionUnderlying item)
        {
            // Finds the held connection by reference number through Match. Updates for connections
            // this composite does not hold are ignored.
            var connection = Items.FirstOrDefault(x => x.Match(item.C9RefNum) != null);
            if (connection is null)
            {
                return;
            }
            if (IsReady == false)
            {
                IsReady = true;
            }

            // Because && binds tighter than ||, this reads as a top-level shout-down, or a hoot,
            // or a box-on connection. Only these types are added to the display list here; other
            // types only mark the item ready.
            if (connection is ShoutDownConnection sdc && sdc.Parent is null || connection is HootConnection || connection is CloudDialToneBoxOnConnection)
            {
                if (CallWellDisplayItems.Contains(connection))
                {
                    return;
                }
                _readyDictionary[connection] = true;
                // Rebuilding from Items keeps their original order, so a newly ready connection
                // appears in its own position rather than at the end.
                CallWellDisplayItems = new ObservableCollection<IConnection>(Items.Where(i => _readyDictionary[i]));

                // An existing selection is kept, and the queued index calculation places it in the
                // rebuilt list.
                if (SelectedItem is null)
                {
                    SelectedItem = CallWellDisplayItems.FirstOrDefault();
                }
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                                                                          {
                                                                              CalculateIndex();
                                                                          }));
            }
        }

        protected override void QuickRelease()
        {
            // Releases only displayed connections whose underlying object handles UI button
            // presses; connections not yet ready are left alone.
            foreach (var connection in CallWellDisplayItems)
            {
                if (connection.Underlying is IUiButtonPressAware uiButtonPressAware)
                {
                    uiButtonPressAware.ReleaseCommand.Execute(null);
                }
            }
        }

        private void CalculateIndex()
        {
            // With no selection, the index falls back to 0. Example: with three displayed items
            // and the second selected, the index is 1, DisplayNumber is 2, and HasPrevious,
            // HasNext and HasMultiple are all true.
            CurrentIndex = SelectedItem != null ? CallWellDisplayItems.IndexOf(SelectedItem) : 0;
            HasPrevious = CurrentIndex != 0;
            HasNext = CallWellDisplayItems.Count > CurrentIndex + 1;
            // This can set IsReady back to false when nothing is displayed, unlike UpdateIsReady,
            // which only sets it to true.
            IsReady = CallWellDisplayItems.Any();
            HasMultiple = CallWellDisplayItems.Count > 1;
            _cloudHubService.UpdateCallWell(this);
        }
    }
}
