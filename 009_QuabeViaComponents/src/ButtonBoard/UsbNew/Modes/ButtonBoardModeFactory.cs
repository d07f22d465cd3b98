/*
 * Holds a single instance of each button board mode, keyed by ButtonBoardMode, and tracks which
 * mode is current. SetCurrentMode unloads the outgoing mode before it records the new one. Reset
 * goes back to Standard.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Contracts;
using System;
using System.Collections.Generic;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Modes
{
    public class ButtonBoardModeFactory : IButtonBoardModeFactory
    {
        /// <summary>
        /// Seven modes are built once in the constructor and reused for every switch. Any state a
        /// mode keeps therefore carries over between visits.
        /// </summary>
        private readonly Dictionary<ButtonBoardMode, IButtonBoardMode> _modes;
        private readonly ILogService _logService;

        public ButtonBoardModeFactory(ILogService logService)
        {
            _logService = logService;

            _modes = new Dictionary<ButtonBoardMode, IButtonBoardMode>
            {
                { ButtonBoardMode.Standard, new ButtonBoardStandardMode(logService) },
                { ButtonBoardMode.AdjustVolume, new ButtonBoardAdjustVolumeMode(logService) },
                { ButtonBoardMode.SilenceShout, new ButtonBoardSilenceShoutMode(logService) },
                { ButtonBoardMode.Menu, new ButtonBoardMenuMode(logService) },
                { ButtonBoardMode.Index, new ButtonBoardIndexMode(logService) },
                { ButtonBoardMode.C2CMute, new ButtonBoardC2CMuteMode(logService) },
                { ButtonBoardMode.RingDownPrivacy, new ButtonBoardRingDownPrivacyMode(logService) }
            };
        }

        public IButtonBoardMode CurrentMode { get; private set; }

        /// <summary>
        /// Throws ArgumentException for a mode value that has no entry in the dictionary.
        /// </summary>
        public IButtonBoardMode GetMode(ButtonBoardMode mode)
        {
            if (!_modes.ContainsKey(mode)) { throw new ArgumentException($@"Factory does not contain a mode for {mode}"); }

            return _modes[mode];
        }

        /// <summary>
        /// Makes Standard current but does not refresh it. The caller has to trigger a redraw.
        /// </summary>
        public void Reset(IButtonBoardService buttonBoardService)
        {
            SetCurrentMode(_modes[ButtonBoardMode.Standard], buttonBoardService);
        }

        /// <summary>
        /// Compares by reference. OnUnload runs only when the mode actually changes, and it is
        /// skipped the first time, while CurrentMode is still null.
        /// </summary>
        public void SetCurrentMode(IButtonBoardMode newMode, IButtonBoardService buttonBoardService)
        {
            if (newMode != CurrentMode)
            {
                CurrentMode?.OnUnload(buttonBoardService);
            }

            CurrentMode = newMode;
        }
    }
}
