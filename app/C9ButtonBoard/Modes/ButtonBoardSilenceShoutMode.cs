/*
 * Puts the button board into a one-shot silence state for shout-down lines. On the next key-down,
 * a shout-down trader button silences or unsilences that line, Silence All toggles the global
 * mute, and almost any other key just leaves the mode. Handlers act only on key-down and then
 * return to Standard, except page navigation, which passes Silence to GoToPage instead. Per-button
 * view models come from the state caches reached through the service passed to each handler. The
 * ButtonType and ShoutDownViewModel aliases pin those names to the C9 types, since the dial-board
 * button namespace is also imported.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.ShoutDown;
using C9Logging.Contracts;
using QuabeVia.Components.DialBoard.Button;
using ButtonType = C9ButtonBoard.Contracts.ButtonType;
using ShoutDownViewModel = C9CallTypes.ShoutDown.ShoutDownViewModel;

namespace C9ButtonBoard.Modes
{
    /// <summary>
    /// Mode entered after the silence-shout key. It keeps no fields, and unlike the ring-down
    /// privacy mode it leaves through the inherited ReturnToStandardMode without overriding it.
    /// </summary>
    public class ButtonBoardSilenceShoutMode : ButtonBoardStandardMode
    {
        #region Constructors and Mode Specific Variables

        /// <summary>
        /// Only passes the log service to the base mode.
        /// </summary>
        public ButtonBoardSilenceShoutMode(ILogService logService)
            : base(logService)
        { }

        #endregion

        #region User Interface Events

        #region Speeddial Events deactivate

        /// <summary>
        /// This handler and the others in this region cancel the silence selection on key-down by
        /// calling the inherited ReturnToStandardMode. Key-up does nothing, and the button's normal
        /// action is not performed.
        /// </summary>
        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        [System.Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Page changes pass Silence as the mode to GoToPage instead of calling
        /// ReturnToStandardMode.
        /// </summary>
        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                GoToPage(buttonBoardButton, buttonBoardService, ButtonBoardMode.Silence);
            }
        }

        public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnPbxFloatButtonPressed(IPbxFloatCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// A second press of the silence-shout key cancels the mode without silencing anything.
        /// </summary>
        public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }
        #endregion

        #region Speeddial Events activate

        /// <summary>
        /// Silence All is the one speed-dial action this mode performs rather than cancels.
        /// </summary>
        public override void OnSilenceAllPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                // The global mute is toggled before the mode changes.
                buttonBoardService.ToggleGlobalMute();
                // Exits through GoToMode directly, with ShoutDownSilence as the button type,
                // instead of the inherited ReturnToStandardMode used by the other handlers.
                GoToMode(buttonBoardService, ButtonBoardMode.Standard, ButtonType.ShoutDownSilence);
            }
        }
        #endregion

        #region Trader Button Events
        /// <summary>
        /// Silences or unsilences the one shout-down line chosen by the press. Buttons of any other
        /// call type only end the mode.
        /// </summary>
        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                // Looked up by the pressed button's mapping id.
                ITraderButtonStateCache traderCache = buttonBoardService.StateService.GetButtonStateCache(buttonBoardButton.Mapping.Id);

                // Only shout-down view models are touched. The cast routes the call to
                // ToggleSilence as declared on the dial-board ButtonViewModel type.
                if (traderCache.ButtonViewModel is ShoutDownViewModel buttonViewModel)
                {
                    ((ButtonViewModel)buttonViewModel).ToggleSilence();
                }

                // Runs after the toggle whether or not one happened, so one trader press always
                // ends the mode.
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Float counterpart of the trader handler, with the same toggle-then-exit order.
        /// </summary>
        public override void OnTraderFloatButtonPressed(ITraderFloatCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                // The cache is found by the float's C9Ref rather than by a button mapping id.
                ITraderButtonStateCache traderButtonStateCache = buttonBoardService.StateService.GetButtonStateCache(traderCache.C9Ref);
                // There is no line-state check here: any shout-down view model is toggled.
                if (traderButtonStateCache.ButtonViewModel is ShoutDownViewModel buttonViewModel)
                {
                    ((ButtonViewModel)buttonViewModel).ToggleSilence();
                }

                // Leaves the mode even when nothing was toggled.
                ReturnToStandardMode(buttonBoardService);
            }
        }
        #endregion

        #region Mode Specific Events

        // Do nothing, as we don't want a SilenceShout key to change modes
        public override void OnUnload(IButtonBoardService buttonBoardService)
        { }
        #endregion

        #endregion // Events
        #region General Methods

        #endregion

        /// <summary>
        /// Reports Silence, the same value this class hands to GoToPage.
        /// </summary>
        public override ButtonBoardMode Mode
        {
            get { return ButtonBoardMode.Silence; }
        }
    }
}
