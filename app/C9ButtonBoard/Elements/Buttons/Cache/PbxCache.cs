namespace C9ButtonBoard.Elements.Buttons.Cache
{
    using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
    using C9ButtonBoard.Contracts.Services.Mapping;
    using C9ButtonBoard.Contracts.Services.Pbx;
    using C9ButtonBoard.Contracts.USB;
    using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
    using DrameNix.Contracts;
    using C9Logging.Contracts;

    /// <summary>
    /// button board float start state cache for extensions
    /// </summary>
    public class PbxCache : FloatCacheBase, IPbxFloatCache
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public PbxCache(PbxButtonBoxPrintItem currentState, ILogService logService)
            : base(logService)
        {
            // The board index and device are copied here.
            BoardButtonIndex = currentState.BoardIndex;
            Device = currentState.DeviceTarget;
            CurrentState = currentState;
        }

        /// <summary>
        /// Gets button mapping index
        /// </summary>
        public int BoardButtonIndex { get; private set; }

        /// <summary>
        /// Gets print item
        /// </summary>
        public PbxButtonBoxPrintItem CurrentState
        {
            get; private set;
        }

        /// <summary>
        /// Creates button box packet
        /// </summary>
        /// <param name="index">BB index</param>
        /// <returns>New packet</returns>
        public virtual clo_packet_button_box_t GenerateButtonPrint(int index)
        {
            // Lines 2-3 carry the label; a 3-way conference or any call state other than None also
            // puts the extension on line 4.
            var btn = CurrentState.Is3WayConference || CurrentState.State != CallUiStates.None
                ? ButtonBox.GetButtonEx(
                            CurrentState.Label,
                            CurrentState.Extension,
                            index,
                            _logService)
                : ButtonBox.GetButton(
                            CurrentState.Label,
                            index,
                            _logService);
            var callItem = CurrentState.CallModel;
            if (callItem is null)
            {
                return btn;
            }

            // The mute state is read but not applied to the packet.
            _ = callItem.IsMuted;
            return btn;
        }

        /// <summary>
        /// is the button on BoardButtonIndex on the current page the same button that created
        /// the float
        /// </summary>
        public override bool IsOriginalButtonOnPage(IButtonBoardMappingService buttonBoardMappingService, int pageNumber)
        {
            // Compares by stored index only and does not consult the mapping service.
            return ButtonBox.InRange(BoardButtonIndex, pageNumber);
        }

        /// <summary>
        /// Replaces the snapshot and moves the float to the new item's board index and device.
        /// </summary>
        public void UpdateState(PbxButtonBoxPrintItem currentState)
        {
            CurrentState = currentState;
            BoardButtonIndex = currentState.BoardIndex;
            Device = currentState.DeviceTarget;
        }

    }
}
