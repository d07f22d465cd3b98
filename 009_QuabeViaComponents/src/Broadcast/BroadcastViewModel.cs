/*
 * Exposes the broadcast service to the view and wraps two user actions as commands: toggling one
 * channel's subscription, and publishing an event that closes the flyout.
 */
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System.Windows.Input;
using C9CallTypes.AudioBroadcast.Contracts;

namespace QuabeVia.Components.Broadcast
{
    public class BroadcastViewModel : BindableBase, IBroadcastViewModel
    {
        public BroadcastViewModel(IBroadcastService broadcastService, IEventAggregator eventAggregator)
        {
            BroadcastService = broadcastService;
            // Passing null as the device makes the service use the current broadcast target
            // device, so a channel that is already subscribed gets disconnected rather than moved.
            SubscribeCommand = new DelegateCommand<IMulticastClient>(c => BroadcastService.SubscribeAsync(c, null));

            CloseFlyoutCommand = new DelegateCommand(() => eventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.Flyout));
        }

        public ICommand SubscribeCommand { get; }
        public ICommand CloseFlyoutCommand { get; }
        public IBroadcastService BroadcastService { get; }
    }
}
