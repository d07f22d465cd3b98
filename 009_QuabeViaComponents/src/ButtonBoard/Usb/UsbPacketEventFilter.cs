/*
 * Cleans a raw button-map value from the USB board before it is acted on, logging each report when
 * the preference is set. It drops a repeated press of a single button and strips the release bit
 * when that bit arrives together with other bits.
 */
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ButtonBoardConfiguration;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.Usb
{
    public class UsbPacketEventFilter : IUsbPacketEventFilter
    {
        // ReSharper disable InconsistentNaming
        public const uint ReleaseButton = 0x8000_0000;
        // ReSharper restore InconsistentNaming

        private readonly ILogService _logService;
        private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;

        public UsbPacketEventFilter(
            ILogService logService,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService)
        {
            _logService = logService;
            _buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
        }

        /// <summary>
        /// Returns the value to act on: 0 for a repeated single key, the map with ReleaseButton
        /// cleared when that bit comes with others, and the map unchanged otherwise.
        /// </summary>
        public uint ModifyStuckButton(
            ButtonMapAccumulator buttons,
            int currentPage = 0)
        {
            if (_buttonBoardPreferenceCacheService.ButtonBoard.LogC9ButtonBoardKeyPress)
            {
                _logService.Info(
                    $"button_map={buttons.Current} timestamp={HighResolutionDateTime.UtcNow.Ticks:X} page={currentPage}");
            }

            uint currentValue;
            // Values without the high bit, and ReleaseButton on its own, take this branch.
            if (buttons.Current <= ReleaseButton)
            {
                // ReSharper disable BitwiseOperatorOnEnumWithoutFlags
                if (buttons.Current == buttons.Previous &&
                    buttons.Current > 0 &&
                    (buttons.Current & (buttons.Current - 1)) == 0)
                // ReSharper restore BitwiseOperatorOnEnumWithoutFlags
                {
                    currentValue = 0;
                    _logService.Warn($"Double KeyDown event button_map={buttons.Current}");
                }
                else
                {
                    currentValue = buttons.Current;
                }
            }
            else
            {
                // A value above ReleaseButton has the high bit plus other bits; XOR clears just
                // that bit, so 0x8000_0004 becomes 0x4.
                currentValue = buttons.Current ^ ReleaseButton;
                _logService.Warn($"Buttonboard Release Key was combined button_map={buttons.Current}");
            }

            return currentValue;
        }
    }
}
