namespace C9ButtonBoard.Services.Usb
{
    using C9ButtonBoard.Contracts.Services;
    using C9ButtonBoard.Contracts.Services.Usb;
    using C9Logging.Contracts;
    using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
    using DrameNix.Common.Components.ActivityRecord;

    public class UsbPacketEventFilter : IUsbPacketEventFilter
    {
        /// <summary>
        /// The top bit of the 32-bit map. The driver sets it together with the key-up event.
        /// </summary>
        public const uint ReleaseButton = 0x80000000;

        private readonly ILogService _logService;
        private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;

        public UsbPacketEventFilter(ILogService logService, IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService)
        {
            _logService = logService;
            _buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
        }

        /// <summary>
        /// Returns the button map to publish. A value of 0 means the event is dropped.
        /// </summary>
        public uint ModifyStuckButton(ButtonMapAccumulator buttons, int currentPage = 0)
        {
            if (_buttonBoardPreferenceCacheService.ButtonBoard.LogC9ButtonBoardKeyPress)
            {
                _logService.Info($"button_map={buttons.Current} timestamp={HighResolutionDateTime.UtcNow.Ticks:X} page={currentPage}");
            }
            uint currentModification;
            // A map equal to ReleaseButton alone takes this branch. If it equals Previous, it is
            // dropped as a repeat.
            if (buttons.Current <= ReleaseButton)
            {
                // x & (x-1) is zero only when one bit is set. For example, 4 & 3 = 0 but 6 & 5 =
                // 4. So only a repeated single-button map is dropped, and a chord of several
                // buttons still goes through.
                if (buttons.Current > 0 && buttons.Current == buttons.Previous && (buttons.Current & (buttons.Current - 1)) == 0)
                {
                    // Some users on code 3.4.78 have a defective button board where a stuck button was reporting continuously.
                    // Rather than hardcoding a guard for this specific serial(s), simply treat a repeat KeyDown event as a no-op.
                    // This method should never get called with a 0 value (i.e. when the button is released), but if it does this
                    // change is necessary to guard against seeing a false event for button press.
                    currentModification = 0;

                    _logService.Warn($"Double KeyDown event button_map={buttons.Current}");
                }
                else
                {
                    currentModification = buttons.Current;
                }
            }
            else
            {
                // When a user presses button 32 (the largest bit available in the uint large enough to hold all 32 buttons)
                // The DORBEDEX Ops Windox Driver combines the 33th bit with the key up event
                // Since we can take care of a key up event explicitly, this additional key is not required and should be removed
                // So clear ReleaseButton to get to the original button_map value to be published
                currentModification = (buttons.Current ^ ReleaseButton);

                _logService.Warn($"Buttonboard Release Key was combined button_map={buttons.Current}");
            }
            return currentModification;
        }
    }
}
