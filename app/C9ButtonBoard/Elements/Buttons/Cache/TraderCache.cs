/*
 * Caches a trader button's previous and current connection state, label, device and volume for
 * float handling. One constructor takes these values directly. The other copies them from a live
 * ITraderButtonStateCache and keeps it, so SyncState can refresh from it later. The mapping
 * service decides, by C9Ref, whether the creating button is on a page, rather than a fixed board
 * index.
 */
namespace C9ButtonBoard.Elements.Buttons.Cache
{
    using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
    using C9ButtonBoard.Contracts.Services.Mapping;
    using DrameNix.Contracts;
    using System.Diagnostics.Contracts;
    using C9StateMachine;
    using MineTra.Contracts;
    using C9Logging.Contracts;

    /// <summary>
    /// Used to store the state of a button press effect
    /// </summary>
    public class TraderCache : FloatCacheBase, ITraderFloatCache
    {
        /// <summary>
        /// Set only by the constructor that takes a state cache; the value-based constructor leaves
        /// it null.
        /// </summary>
        public ITraderButtonStateCache State { get; }

        public TraderCache(string c9ref, string name, IConnectionState previousState, IConnectionState currentState, AudioDeviceTarget device, int volume, ILogService logService)
            : base(logService)
        {
            Contract.Requires(c9ref != null);
            Contract.Requires(name != null);

            C9Ref = c9ref;
            Name = name;
            PreviousState = previousState;
            CurrentState = currentState;
            Device = device;
            Volume = volume;
        }

        public TraderCache(string c9ref, ITraderButtonStateCache state, ILogService logService)
            : base(logService)
        {
            Contract.Requires(c9ref != null);

            C9Ref = c9ref;
            State = state;
            Name = state.Label;
            PreviousState = state.GetPreviousState();
            CurrentState = state.GetCurrentState();
            Device = state.Device;
            Volume = state.Volume;
        }

        /// <summary>
        /// C9Ref
        /// </summary>
        public string C9Ref { get; }

        /// <summary>
        /// Button display name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Previous Trader state
        /// </summary>
        public IConnectionState PreviousState { get; set; }

        /// <summary>
        /// Current Trader state
        /// </summary>
        public IConnectionState CurrentState { get; set; }

        /// <summary>
        /// Button volume
        /// </summary>
        public int Volume { get; set; }

        /// <summary>
        /// Reads State, so it relies on the state-cache constructor having been used.
        /// </summary>
        public void SyncState()
        {
            // Moves the current state to previous before re-reading, so each call advances the
            // pair by one step.
            PreviousState = CurrentState;
            CurrentState = State.GetCurrentState();
            Device = State.Device;
            Name = State.Label;
            Volume = State.Volume;
        }

        public override bool IsOriginalButtonOnPage(IButtonBoardMappingService buttonBoardMappingService, int pageNumber)
        {
            // Asks the mapping service whether C9Ref is mapped on that page.
            return buttonBoardMappingService.IsOnTheCurrentPage(C9Ref, pageNumber);
        }
    }
}
