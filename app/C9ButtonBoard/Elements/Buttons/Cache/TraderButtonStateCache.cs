/*
 * Keeps the latest state of a trader button so it can be redrawn without asking the connection
 * again. TraderButtonStateCacheBase holds the values every button shares and reads and writes the
 * two connection states only through four abstract members. TraderButtonStateCache<T> implements
 * those members by storing the states as T and casting on the way in. The three CdtState
 * subclasses add extension, speed-dial or box-on fields on top. Because the base constructor calls
 * the state setters first, the typed fields are filled before any derived constructor body runs.
 */
namespace C9ButtonBoard.Elements.Buttons.Cache
{
    using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
    using MineTra.Contracts;
    using DrameNix.Common.DialPadState;
    using C9StateMachine;

    /// <summary>
    /// Typed storage for the connection state; the base class reads and writes it through
    /// IConnectionState.
    /// </summary>
    public class TraderButtonStateCache<T> : TraderButtonStateCacheBase, ITraderButtonStateCache<T> where T : IConnectionState
    {
        /// <summary>
        /// Passes every argument to the base constructor, which stores the two states through the
        /// overridden setters, so the body has nothing left to do.
        /// </summary>
        public TraderButtonStateCache(
            T currentState,
            T previousState,
            string label,
            int volume,
            AudioDeviceTarget device,
            bool isPrivate,
            bool isPriority,
            IDialPadItem buttonViewModel,
            bool isIcmMute = false)
        : base(currentState, previousState, label, volume, device, isPrivate, isPriority, buttonViewModel, isIcmMute)
        {
        }

        /// <summary>
        /// Widens the typed field to IConnectionState so callers that hold only the interface can
        /// read it without knowing T.
        /// </summary>
        public override IConnectionState GetPreviousState()
        {
            return PreviousState;
        }

        public override IConnectionState GetCurrentState()
        {
            return CurrentState;
        }

        public override ITraderButtonStateCache SetPreviousState(IConnectionState state)
        {
            // The cast throws InvalidCastException if the state is not a T; a null state is stored
            // as T's default.
            PreviousState = (T)state;
            // Returning this lets a caller chain SetPreviousState and SetCurrentState on one
            // cache.
            return this;
        }

        public override ITraderButtonStateCache SetCurrentState(IConnectionState state)
        {
            // Same cast rule as SetPreviousState: a state of another IConnectionState type throws
            // here.
            CurrentState = (T)state;
            return this;
        }

        /// <summary>
        /// These setters take a T directly, so assigning through them skips the cast done in the
        /// Set methods.
        /// </summary>
        public T PreviousState { get; set; }

        public T CurrentState { get; set; }
    }

    /// <summary>
    /// CloudDialTone TraderButtonStateCache for speed dial and extensions
    /// </summary>
    public class CloudDialToneTraderButtonStateCache : TraderButtonStateCache<CdtState>
    {
        /// <summary>
        /// isIcmMute is not passed to the base, so IsIcmMute always starts false for this cache.
        /// </summary>
        public CloudDialToneTraderButtonStateCache(
            CdtState currentState,
            CdtState previousState,
            string label,
            int volume,
            AudioDeviceTarget device,
            bool isPrivate,
            bool isPriority,
            IDialPadItem buttonViewModel,
            bool isHoldRecall,
            int buttonBoardInstanceId,
            string buttonContentString,
            bool isBoxedOn,
            bool joinedUnsupervisedViaOther)
            : base(
                currentState,
                previousState,
                label,
                volume,
                device,
                isPrivate,
                isPriority,
                buttonViewModel)
        {
            IsHoldRecall = isHoldRecall;
            // The id is always converted to text, so -1 shows as "-1", unlike
            // PbxButtonBoxPrintItem, which shows it blank.
            ButtonBoardInstanceIdText = buttonBoardInstanceId.ToString();
            ButtonContentString = buttonContentString;
            IsBoxedOn = isBoxedOn;
            JoinedUnsupervisedViaOther = joinedUnsupervisedViaOther;
        }


        public bool IsHoldRecall { get; set; }

        public string ButtonBoardInstanceIdText { get; set; }

        public string ButtonContentString { get; set; }

        /// <summary>
        /// could be removed if compound caching problem is resolved
        /// </summary>
        public bool IsBoxedOn { get; set; }

        public bool JoinedUnsupervisedViaOther { get; set; }
    }

    /// <summary>
    /// Speed-dial variant: shares hold-recall, the instance id text and the content string with the
    /// extension cache, but has IsRequesting, HasUnderlying and AlwaysBoxOn in place of the
    /// boxed-on and joined flags.
    /// </summary>
    public class CloudDialToneSpeedDialTraderButtonStateCache : TraderButtonStateCache<CdtState>
    {
        public CloudDialToneSpeedDialTraderButtonStateCache(
            CdtState currentState,
            CdtState previousState,
            string label,
            int volume,
            AudioDeviceTarget device,
            bool isPrivate,
            bool isPriority,
            IDialPadItem buttonViewModel,
            bool isHoldRecall,
            int buttonBoardInstanceId,
            string buttonContentString,
            bool isRequesting,
            bool hasUnderlying,
            bool alwaysBoxOn)
            : base(
                currentState,
                previousState,
                label,
                volume,
                device,
                isPrivate,
                isPriority,
                buttonViewModel)
        {
            IsHoldRecall = isHoldRecall;
            // As in the extension cache, an id of 42 is stored as "42".
            ButtonBoardInstanceIdText = buttonBoardInstanceId.ToString();
            ButtonContentString = buttonContentString;
            IsRequesting = isRequesting;
            HasUnderlying = hasUnderlying;
            AlwaysBoxOn = alwaysBoxOn;
        }


        public bool IsHoldRecall { get; set; }

        public string ButtonBoardInstanceIdText { get; set; }

        public string ButtonContentString { get; set; }

        public bool IsRequesting { get; set; }

        public bool HasUnderlying { get; set; }

        public bool AlwaysBoxOn { get; set; }
    }

    /// <summary>
    /// Adds no fields; it is a distinct type holding only the shared values and CdtState states,
    /// and it also leaves IsIcmMute false.
    /// </summary>
    public class CloudDialToneBoxOnButtonStateCache : TraderButtonStateCache<CdtState>
    {
        public CloudDialToneBoxOnButtonStateCache(
            CdtState currentState,
            CdtState previousState,
            string label,
            int volume,
            AudioDeviceTarget device,
            bool isPrivate,
            bool isPriority,
            IDialPadItem buttonViewModel)
        : base(
            currentState,
            previousState,
            label,
            volume,
            device,
            isPrivate,
            isPriority,
            buttonViewModel
            )
        {
        }
    }

    /// <summary>
    /// base class for trader button state caches, potentially allowing for cisco, hyperdeck or other services that
    /// may not use the CdtState, but can at least consume audioDeviceTarget, isStateAsync and volume
    /// </summary>
    public abstract class TraderButtonStateCacheBase : ITraderButtonStateCache
    {
        /// <summary>
        /// Derived classes decide how the states are stored; in this class these four members are
        /// the only way the two states are reached.
        /// </summary>
        public abstract IConnectionState GetPreviousState();

        public abstract IConnectionState GetCurrentState();

        public abstract ITraderButtonStateCache SetPreviousState(IConnectionState state);

        public abstract ITraderButtonStateCache SetCurrentState(IConnectionState state);

        /// <summary>
        /// constructor
        /// </summary>
        protected TraderButtonStateCacheBase(
            IConnectionState currentState,
            IConnectionState previousState,
            string label,
            int volume,
            AudioDeviceTarget device,
            bool isPrivate,
            bool isPriority,
            IDialPadItem buttonViewModel,
            bool isIcmMute = false)
        {
            // These abstract setters run before the derived constructor body, so overrides must
            // rely only on fields and auto-properties, which are ready by then.
            SetCurrentState(currentState);
            // Current is set before previous, so with the generic override a previous state of the
            // wrong type throws after the current one is already stored.
            SetPreviousState(previousState);
            Label = label;
            Volume = volume;
            Device = device;
            IsPrivate = isPrivate;
            IsPriority = isPriority;
            ButtonViewModel = buttonViewModel;
            // isIcmMute is the only optional parameter; none of the CdtState subclasses pass it.
            IsIcmMute = isIcmMute;
        }

        /// <summary>
        /// TraderCache copies Label, Volume and Device into its own fields in its constructor and
        /// in SyncState, so a change here reaches it only on the next SyncState.
        /// </summary>
        public string Label { get; set; }

        public int Volume { get; set; }

        public AudioDeviceTarget Device { get; set; }

        public bool IsPrivate { get; set; }

        public bool IsPriority { get; set; }

        /// <summary>
        /// Get-only, so the view model is fixed at construction while every other shared value can
        /// still be changed.
        /// </summary>
        public IDialPadItem ButtonViewModel { get; }

        public bool IsIcmMute { get; set; }
    }
}
