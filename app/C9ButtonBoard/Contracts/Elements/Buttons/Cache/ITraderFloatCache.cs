/*
 * Declares caches for trader buttons. ITraderButtonStateCache keeps a label, volume, audio device,
 * privacy, priority and intercom-mute flags, plus a previous and a current connection state; its
 * Set methods return the cache, so calls can be chained. The generic form types both states as T.
 * ITraderFloatCache wraps such a state with a C9Ref, a name, a volume and a SyncState method.
 */
using C9ButtonBoard.Contracts.Services.Mapping;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using C9StateMachine;

namespace C9ButtonBoard.Contracts.Elements.Buttons.Cache
{
    public interface ITraderButtonStateCache
    {
        string Label { get; set; }
        int Volume { get; set; }
        AudioDeviceTarget Device { get; set; }
        bool IsPrivate { get; set; }
        bool IsPriority { get; set; }
        bool IsIcmMute { get; set; }
        IDialPadItem ButtonViewModel { get; }

        IConnectionState GetPreviousState();
        IConnectionState GetCurrentState();
        ITraderButtonStateCache SetPreviousState(IConnectionState state);
        ITraderButtonStateCache SetCurrentState(IConnectionState state);
    }

    public interface ITraderButtonStateCache<T> : ITraderButtonStateCache where T : IConnectionState
    {
        T PreviousState { get; set; }
        T CurrentState { get; set; }
    }

    public interface ITraderFloatCache : IFloatCache
    {
        ITraderButtonStateCache State { get; }
        string C9Ref { get; }
        string Name { get; set; }
        IConnectionState PreviousState { get; set; }
        IConnectionState CurrentState { get; set; }
        int Volume { get; set; }
        void SyncState();
    }
}
