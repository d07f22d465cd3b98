/*
 * Holds one instance of each of seven board modes, created at construction, and tracks which one
 * is current. Every lookup returns that same instance, so a mode's fields last for the life of the
 * factory.
 */
using System;
using System.Collections.Generic;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Modes;
using C9Logging.Contracts;

namespace C9ButtonBoard.Modes
{
    public class ButtonBoardModeFactory : IButtonBoardModeFactory
    {
        readonly Dictionary<ButtonBoardMode, IButtonBoardMode> _modes;
        readonly ILogService _logService;

        public ButtonBoardModeFactory(ILogService logService)
        {
            _logService = logService;
            _modes = new Dictionary<ButtonBoardMode, IButtonBoardMode>
            {
                {ButtonBoardMode.Standard, new ButtonBoardStandardMode(logService)},
                {ButtonBoardMode.AdjustVolume, new ButtonBoardAdjustVolumeMode(logService)},
                {ButtonBoardMode.Silence, new ButtonBoardSilenceShoutMode(logService)},
                {ButtonBoardMode.Menu, new ButtonBoardMenuMode(logService)},
                {ButtonBoardMode.Index, new ButtonBoardIndexMode(logService)},
                {ButtonBoardMode.MuteC2C, new ButtonBoardC2CMuteMode(logService)},
                {ButtonBoardMode.RingDownPrivacy, new ButtonBoardRingDownPrivacyMode(logService)}
            };
        }

        /// <summary>
        /// Null until Reset or the first SetCurrentMode call, which is why the old mode is unloaded
        /// with ?. below.
        /// </summary>
        public IButtonBoardMode CurrentMode { get; private set; }

        public IButtonBoardMode GetMode(ButtonBoardMode mode)
        {
            // A mode value missing from the dictionary throws ArgumentException naming that mode.
            if (!_modes.ContainsKey(mode))
            {
                throw new ArgumentException($"Factory does not contain a mode for {mode}");
            }
            return _modes[mode];
        }

        public void Reset(IButtonBoardService buttonBoardService)
        {
            this.SetCurrentMode(_modes[ButtonBoardMode.Standard], buttonBoardService);
        }

        public void SetCurrentMode(IButtonBoardMode newMode, IButtonBoardService buttonBoardService)
        {
            // Setting the mode that is already current skips OnUnload.
            if (newMode != CurrentMode)
            {
                CurrentMode?.OnUnload(buttonBoardService);
            }

            CurrentMode = newMode;
        }
    }
}
