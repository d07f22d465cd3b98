/*
 * Combines subscription state, dial pad item, disposal and IMediaMulticastClient into one client.
 * Ip, Port and Codec are read-only, while the failure count, voice level, volume, output speaker
 * and FailedSubscription are settable by any caller.
 */
using C9CallTypes.AudioBroadcast.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Services;
using System;

namespace DrameNix.Common.Models
{
    public interface IMulticastClient : ISubscrible, IDialPadItem, IDisposable, IMediaMulticastClient
    {
        int ConnectionFailedCount { get; set; }
        string Ip { get; }
        int Port { get; }
        string Codec { get; }
        int VoiceLevel { get; set; }
        int Volume { get; set; }
        double OutputSpeaker { get; set; }
        bool FailedSubscription { get; set; }
        IBroadcastService BroadcastService { get; }
        IAudioDeviceManager AudioDeviceManager { get; }
    }
}
