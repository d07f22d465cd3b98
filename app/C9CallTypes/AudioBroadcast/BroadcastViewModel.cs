/*
 * Gives a view a broadcast service and two commands: one subscribes a chosen multicast client
 * through that service, and the other asks the left flyout to close by publishing an event through
 * the aggregator.
 */
using C9CallTypes.AudioBroadcast.Contracts;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System.Windows.Input;

namespace C9CallTypes.AudioBroadcast
{
    public class BroadcastViewModel : BindableBase, IBroadcastViewModel
    {
        public BroadcastViewModel(IBroadcastService broadcastService, IEventAggregator eventAggregator)
        {
            BroadcastService = broadcastService;
            // The command passes a null audio device target along with the client to
            // SubscribeAsync.
            SubscribeCommand = new DelegateCommand<IMulticastClient>(c => BroadcastService.SubscribeAsync(c, null));
            // CloseFlyout subscribers receive FlyoutLocation.Left as the payload.
            CloseFlyoutCommand = new DelegateCommand(() => eventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.Left));
        }

        /// <summary>
        /// Command that will subscribe to the selected broadcast stream
        /// </summary>
        public ICommand SubscribeCommand { get; }

        public ICommand CloseFlyoutCommand { get; }

        public IBroadcastService BroadcastService { get; }
    }
}
