// Stands in for the audio broadcast service contract: the members BroadcastService implements that its callers use.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrameNix.Common.Models;

namespace C9CallTypes.AudioBroadcast.Contracts
{
    public interface IBroadcastService : IDisposable
    {
        IList<IMulticastClient> Clients { get; }

        Task InitializeAsync();

        Task SubscribeAsync(IMulticastClient client, AudioDeviceTarget? device);

        Task TurnOnOffVolumeAsync();

        Task StopCheckingChannelOutputLevelAsync();
    }
}
