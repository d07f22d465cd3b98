/*
 * Drives the button board in its standard mode by turning key presses into actions: paging through
 * mapped buttons, handset and microphone preselection, hold, transfer and release, switching to
 * other modes, and routing presses on PBX, CDT and trader buttons. Almost all state lives in
 * buttonBoardService.Storage (CurrentPage, CurrentButtons, DisplayedDynamicIcm, menu press flags)
 * and in the AudioDeviceManager flags, which other modes also read and write. Refresh rebuilds
 * CurrentButtons for the current page through SyncBoardButtons, recalculates float positions,
 * lights the backlight and then refreshes each button. The update callbacks refresh only the
 * buttons they concern, and most key handlers act on key down only and ignore key up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Elements.Buttons;
using C9ButtonBoard.Elements.Buttons.Cache;
using C9ButtonBoard.Elements.Buttons.Function;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts;
using C9StateMachine;
using C9ButtonBoard.Services;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Connection;

namespace C9ButtonBoard.Modes
{
    /// <summary>
    /// Holds one field of its own, the dial pad token source, which OnUnload cancels. Every other
    /// value is read or written through the IButtonBoardService passed into each call, so the same
    /// instance serves whichever service calls it.
    /// </summary>
    public class ButtonBoardStandardMode : ButtonBoardModeBase
    {
        /// <summary>
        /// Fixed Index values sent in PbxButtonPressedParameter when the press comes from a
        /// function key rather than a mapped board button. Each one is set by exactly one handler
        /// below: aux transfer, conference and C2C DND.
        /// </summary>
        private const int AuxTransferIndex = 10002;
        private const int ConferenceIndex = 10003;
        private const int C2CDndIndex = 10004;

        /// <summary>
        /// OnUnload cancels, disposes and clears this source, but only when it is set and has not
        /// already been cancelled.
        /// </summary>
        private CancellationTokenSource _dialPadCancellationTokenSource;

        public ButtonBoardStandardMode(ILogService logService) : base(logService)
        {
        }
        
        /// <summary>
        /// This value is what the item.Refresh(buttonBoardService, Mode) calls in this class pass,
        /// while the "Updated" callbacks pass the factory's current mode instead.
        /// </summary>
        public override ButtonBoardMode Mode => ButtonBoardMode.Standard;

        /// <summary>
        /// Only key down switches to AdjustVolume mode, with the adjust volume and ShoutDown buttons
        /// passed to GoToMode.
        /// </summary>
        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.AdjustVolume, ButtonType.ShoutDownAdjustVolume, ButtonType.ShoutDown);
        }

        public override void OnAuxDownArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown) return;

            // Moves forward one page and wraps from the last page to the first. With
            // MaxButtonBoardPages() at 4, page 2 goes to 3 and page 4 goes to 1. Floats are reset
            // before Refresh, which rebuilds CurrentButtons for the new page and recalculates the
            // float positions for it.
            buttonBoardService.Storage.CurrentPage = buttonBoardService.Storage.CurrentPage == buttonBoardService.UserInfoCacheService.Value.MaxButtonBoardPages() ? 1 : buttonBoardService.Storage.CurrentPage + 1;
            buttonBoardService.FloatService.ResetFloatsPostion();
            Refresh(buttonBoardService);
        }

        public override void OnAuxUpArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown) return;

            // Moves back one page and wraps from the first page to the last. With
            // MaxButtonBoardPages() at 4, page 3 goes to 2 and page 1 goes to 4.
            buttonBoardService.Storage.CurrentPage = buttonBoardService.Storage.CurrentPage == 1 ? buttonBoardService.UserInfoCacheService.Value.MaxButtonBoardPages() : buttonBoardService.Storage.CurrentPage - 1;
            buttonBoardService.FloatService.ResetFloatsPostion();
            Refresh(buttonBoardService);
        }

        public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown)
            {
                return;
            }

            // Each key down steps through the handsets. With none preselected it sets the left
            // flag if the left handset is usable, or else the right flag if the right one is
            // usable, and with neither usable it does nothing. A null handset counts as not usable
            // because of the null-conditional compare.
            if (!buttonBoardService.AudioDeviceManager.IsLeftHandsetPreselected && !buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected)
            {
                // Neither handset preselected, try selecting one.
                if (buttonBoardService.AudioDeviceManager.LeftHandset?.IsUsable == DeviceUsableMode.Usable)
                {
                    // LeftHandset is usable. Preselect this handset.
                    buttonBoardService.AudioDeviceManager.IsLeftHandsetPreselected = true;
                }
                else if (buttonBoardService.AudioDeviceManager.RightHandset?.IsUsable == DeviceUsableMode.Usable)
                {
                    // RightHandset is usable. Preselect this handset.
                    buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected = true;
                }
            }
            else
            {
                // With the left handset preselected, a press sets the right flag when the right
                // handset is usable, or clears the left flag when it is not. With only the right
                // handset preselected, a press clears the right flag.
                if (buttonBoardService.AudioDeviceManager.IsLeftHandsetPreselected)
                {
                    // toggle to RightHandset only if supported, otherwise unselect
                    if (buttonBoardService.AudioDeviceManager.RightHandset?.IsUsable == DeviceUsableMode.Usable)
                    {
                        buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected = true;
                    }
                    else
                    {
                        buttonBoardService.AudioDeviceManager.IsLeftHandsetPreselected = false;
                    }
                }
                else if (buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected)
                {
                    buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected = false;
                }
            }
        }

        public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown) return;

            // HoldRingDown is read by the trader and trader-float handlers for CDT buttons. When
            // it is set, their next CDT press holds the call instead of its normal action and
            // clears the flag.
            buttonBoardService.AudioDeviceManager.HoldRingDown = !buttonBoardService.AudioDeviceManager.HoldRingDown;
        }

        public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // The first key down arms IsMenuPressed and schedules a switch to Menu mode after
                // 200 ms. A second key down while IsMenuPressed is still set cancels that pending
                // switch and enters Menu mode at once. Either way the board ends in Menu mode.
                // OnUnload resets IsMenuPressed.
                if (buttonBoardService.Storage.IsMenuPressed)
                {
                    buttonBoardService.Storage.MenuPressCancellationTokenSource?.Cancel();
                    var nextMode = buttonBoardService.Factory.GetMode(ButtonBoardMode.Menu);
                    buttonBoardService.Factory.SetCurrentMode(nextMode, buttonBoardService);
                    nextMode.Refresh(buttonBoardService);
                }
                else
                {
                    buttonBoardService.Storage.IsMenuPressed = true;
                    // Any earlier source is disposed before it is replaced, so each armed press
                    // owns exactly one source.
                    buttonBoardService.Storage.MenuPressCancellationTokenSource?.Dispose();
                    buttonBoardService.Storage.MenuPressCancellationTokenSource = new CancellationTokenSource();
                    // The local copy pins the token this press created. A later press that
                    // replaces Storage.MenuPressCancellationTokenSource does not change which
                    // token this callback checks.
                    var localTokenSource = buttonBoardService.Storage.MenuPressCancellationTokenSource;
                    buttonBoardService.TaskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(200), localTokenSource.Token, _ =>
                    {
                        // The mode switch runs as an action on the synchronizer's priority queue
                        // rather than directly in the delay continuation. The token is checked
                        // again inside that action because the second press may cancel it after
                        // the delay has fired but before the queued action runs.
                        buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                        {
                            if (!localTokenSource.IsCancellationRequested)
                            {
                                var nextMode = buttonBoardService.Factory.GetMode(ButtonBoardMode.Menu);
                                buttonBoardService.Factory.SetCurrentMode(nextMode, buttonBoardService);
                                nextMode.Refresh(buttonBoardService);
                            }
                        });
                    });
                }
            }
        }

        public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // The microphone preselection flips only when the microphone is usable. A press on
                // a missing or unusable microphone changes nothing, but the LEDs below are still
                // updated.
                if (buttonBoardService.AudioDeviceManager.Microphone?.IsUsable == DeviceUsableMode.Usable)
                {
                    buttonBoardService.AudioDeviceManager.IsMicrophonePreselected = !buttonBoardService.AudioDeviceManager.IsMicrophonePreselected;
                }
            }

            // Update LEDs for preselection changes, either up or down
            buttonBoardService.Device.SetPreselectionLeds();
        }

        public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.GlobalRelease();
            }
        }

        public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Local transfer
            if (isKeyDown)
            {
                // CDT registration is checked before PBX, so with both registered only the CDT
                // transfer path runs. With neither registered, the key does nothing.
                if (buttonBoardService.Storage.IsCdtRegistered == true)
                {
                    // No line appearance is passed from this key. The trader button handlers pass
                    // the pressed button's CDT model to the same method instead.
                    buttonBoardService.HandleCdtTransferKeyPressed(null, isKeyDown);
                }
                else if (buttonBoardService.Storage.IsPbxRegistered == true)
                {
                    // When no transfer is in progress, the most recent active call is passed, or
                    // none if ActiveCallModels is empty. When a transfer is already in progress, a
                    // null call model is passed.
                    buttonBoardService.InvokePbxButtonPressed(new PbxButtonPressedParameter
                    {
                        Index = AuxTransferIndex,
                        CallModel = buttonBoardService.AudioDeviceManager.Transfer ? null : buttonBoardService.Storage.ActiveCallModels.LastOrDefault()
                    });
                }
            }
        }

        public override void OnButtonBoardIndexButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // This mode does not handle index button presses, so any call here throws.
            throw new InvalidOperationException();
        }

        public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // This leads to the same AdjustVolume target and the same button types as
            // OnAdjustVolumePressed.
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.AdjustVolume, ButtonType.ShoutDownAdjustVolume, ButtonType.ShoutDown);
        }

        public override void OnSilenceAllPressed(IButtonBoardService buttonBoardService, bool isPressed)
        {
            if (isPressed)
            {
                // After the mute state flips, every button on the current page is rebuilt and
                // redrawn.
                buttonBoardService.ToggleGlobalMute();
                Refresh(buttonBoardService);
            }
        }

        public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Key up is ignored, as is any press while PBX is not registered.
            if (!isKeyDown || !buttonBoardService.Storage.IsPbxRegistered) return;
            GoToMode(buttonBoardService, ButtonBoardMode.MuteC2C, ButtonType.C2CMute);
        }

        public override void OnFocusModePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown)
            {
                return;
            }

            // Flips the button store's FocusMode and logs the new state as On or Off in the KPI
            // log.
            buttonBoardService.ButtonStore.Value.FocusMode = !buttonBoardService.ButtonStore.Value.FocusMode;
            LogService.Kpi("User pressed Focus button on button board. Focus Mode " +  (buttonBoardService.ButtonStore.Value.FocusMode ? "On" : "Off"));
        }

        public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.C2CPrivacy();
            }
        }

        public override void OnC2CPrivacyUpdated(IButtonBoardService buttonBoardService)
        {
            // Only the C2C privacy buttons on the current page are redrawn. They are given the
            // factory's current mode rather than this class's Mode, so they draw for whichever
            // mode is active when the update arrives.
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardC2CPrivacyButton>())
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                LogService.Kpi("Conference used");
                // Sent with only ConferenceIndex set and no call model.
                buttonBoardService.InvokePbxButtonPressed(new PbxButtonPressedParameter { Index = ConferenceIndex });
            }
        }

        [Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // A non-empty DisplayedDynamicIcm means a dynamic intercom is on show. With none
                // shown, the key toggles the dynamic group intercom dial pad for the preselected
                // device. With one shown, the press goes to that intercom's view model.
                bool isDialPadDisplayed = !string.IsNullOrEmpty(buttonBoardService.Storage.DisplayedDynamicIcm);

                if (isKeyDown && !isDialPadDisplayed)
                {
                    buttonBoardService.ToggleDynamicGroupIntercomDialPad(CalculateTargetDevice(buttonBoardService));
                }
                else if (isDialPadDisplayed)
                {
                    if (buttonBoardService.StateService.GetButtonStateCache(buttonBoardService.Storage.DisplayedDynamicIcm)?.ButtonViewModel is IHardwareButtonPressAware isDownAware)
                    {
                        // The press is forwarded as latching (true), whatever the intercom's own
                        // mapping says.
                        isDownAware.HardwarePress(isKeyDown, HardwareType.ButtonBoard, true);
                    }
                }
            }
        }

        [Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryButtonChanged(IButtonBoardService buttonBoardService)
        {
            // Redraws the dynamic intercom buttons for the factory's current mode.
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDynamicIntercomButton>())
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // Opens or closes the dial pad for the device chosen by CalculateTargetDevice,
                // which may be None.
                buttonBoardService.ToggleDialPad(ToggleDialToneDialPadFrom.Other, CalculateTargetDevice(buttonBoardService), null);
            }
        }

        /// <summary>
        /// Empty buttons fill unmapped slots, and pressing one has no effect.
        /// </summary>
        public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
        }

        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToPage(buttonBoardButton, buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Unlike most handlers here, this one forwards both key down and key up. For intercom
            // mappings it also drives the group's HardwarePress with the mapping's latching flag,
            // and a group not found by Id is skipped.
            buttonBoardService.InvokeButtonPressed(buttonBoardButton.Mapping.BoardIndex, isKeyDown);
            if (buttonBoardButton.Mapping.Type == MappingType.Intercom)
            {
                var group = buttonBoardService.GetGroupById(buttonBoardButton.Mapping.Id);
                group?.HardwarePress(isKeyDown, HardwareType.ButtonBoard, buttonBoardButton.Mapping.IsLatching);
            }
        }

        public override void OnGroupItemUpdated(string c9ref, IButtonBoardService buttonBoardService)
        {
            // Buttons are matched by mapping Id, so several buttons that share one Id are all
            // refreshed.
            var matchingButtons = buttonBoardService.Storage.CurrentButtons.Where(v => v.Mapping.Id == c9ref).ToList();
            foreach (var item in matchingButtons)
            {
                item.Refresh(buttonBoardService, Mode);
            }
        }

        public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.DndService.ToggleIntercomDnd();
            }
        }

        public override void OnIntercomDndUpdated(IButtonBoardService buttonBoardService)
        {
            // Redraws the intercom DND buttons for the factory's current mode.
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardIntercomDndButton>())
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        public override void OnDialPadStateUpdated(IButtonBoardService buttonBoardService)
        {
            // Redraws the dial pad launch buttons for the factory's current mode.
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDialPadLaunchButton>())
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // Sent with only C2CDndIndex set.
                buttonBoardService.InvokePbxButtonPressed(new PbxButtonPressedParameter { Index = C2CDndIndex });
            }
        }

        public override void OnC2CDnDChanged(IButtonBoardService buttonBoardService)
        {
            // Redraws the C2C DND buttons for the factory's current mode.
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardC2CDndButton>())
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
        {
            if (isKeyDown)
            {
                // PbxCalculator turns the board index into the press parameter. If the result has
                // a null CallModel, empty Extension and ContactId and an Index of 0, it is dropped
                // and nothing is sent.
                PbxButtonPressedParameter pbxButtonPressedParameter = buttonBoardService.PbxCalculator.HandleButtonPress(buttonBoardButton.Mapping.BoardIndex);

                if (pbxButtonPressedParameter.CallModel != null ||
                    !string.IsNullOrEmpty(pbxButtonPressedParameter.Extension) ||
                    !string.IsNullOrEmpty(pbxButtonPressedParameter.ContactId) ||
                    pbxButtonPressedParameter.Index != 0)
                {
                    buttonBoardService.InvokePbxButtonPressed(pbxButtonPressedParameter);
                }
            }
        }

        public override void OnPbxFloatButtonPressed(IPbxFloatCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // This works like OnPbxButtonPressed, but the board index comes from the float
                // cache's current state rather than from a button mapping.
                PbxButtonPressedParameter pbxButtonPressedParameter = buttonBoardService.PbxCalculator.HandleButtonPress(pbxCache.CurrentState.BoardIndex);

                if (pbxButtonPressedParameter.CallModel != null ||
                    !string.IsNullOrEmpty(pbxButtonPressedParameter.Extension) ||
                    !string.IsNullOrEmpty(pbxButtonPressedParameter.ContactId) ||
                    pbxButtonPressedParameter.Index != 0)
                {
                    buttonBoardService.InvokePbxButtonPressed(pbxButtonPressedParameter);
                }
            }
        }

        public override void OnPbxItemsUpdated(IButtonBoardService buttonBoardService)
        {
            // Follows the same order as Refresh (rebuild the buttons, place the floats, then
            // redraw each button) but leaves the backlight alone.
            SyncBoardButtons(buttonBoardService);
            buttonBoardService.FloatService.CalculateFloatPosition(buttonBoardService.Storage.CurrentPage);

            foreach (var item in buttonBoardService.Storage.CurrentButtons)
            {
                item.Refresh(buttonBoardService, Mode);
            }
        }

        public override void OnPbxItemUpdated(IPbxCallItem item, IEnumerable<PbxButtonBoxPrintItem> printItems, IButtonBoardService buttonBoardService, bool isDisconnected, bool requireFloatUpdate)
        {
            foreach (var printItem in printItems)
            {
                if (printItem != null)
                {
                    // For each non-null print item, the button with the same BoardIndex on the
                    // current page is redrawn. An index that is not on the current page is
                    // skipped. When requireFloatUpdate is set, the floats are recalculated and
                    // redrawn inside the loop, once per non-null print item.
                    buttonBoardService.Storage.CurrentButtons.FirstOrDefault(v => v.Mapping.BoardIndex == printItem.BoardIndex)?.Refresh(buttonBoardService, Mode);
                    if (requireFloatUpdate)
                    {
                        buttonBoardService.FloatService.CalculateFloatPosition(buttonBoardService.Storage.CurrentPage);
                        foreach (var floatButton in buttonBoardService.Storage.CurrentButtons.Where(x => x is ButtonBoardFloatButton))
                        {
                            floatButton.Refresh(buttonBoardService, Mode);
                        }
                    }
                }
            }
        }

        public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // Only key down is forwarded, with its board index.
                buttonBoardService.InvokeButtonPressed(buttonBoardButton.Mapping.BoardIndex, isKeyDown);
            }
        }

        public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // Switches to RingDownPrivacy mode on key down.
                GoToMode(buttonBoardService, ButtonBoardMode.RingDownPrivacy, ButtonType.RingDownPrivacy);
            }
        }

        public override void OnRingdownPrivacyUpdated(IButtonBoardService buttonBoardService)
        {
            // Redraws the ring-down privacy buttons for the factory's current mode.
            var buttons = buttonBoardService.Storage.CurrentButtons.Where(b => b is ButtonBoardRingDownPrivacyButton);
            foreach (var button in buttons)
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        public override void OnSilenceAllAudioBroadcast(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // This mode does not handle this event, so any call here throws.
            throw new InvalidOperationException();
        }

        public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Switches to Silence mode on key down.
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.Silence, ButtonType.ShoutDownSilence, ButtonType.ShoutDown);
        }

        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // For CDT view models the order of checks is HoldRingDown first, then Transfer, then a
            // preselected device, and only after that the generic hardware press at the end. Each
            // of the first three returns early, so the press is not forwarded.
            ITraderButtonStateCache traderButtonStateCache = buttonBoardService.StateService.GetButtonStateCache(buttonBoardButton.Mapping.Id);

            // ==
            // Begin CDT handling.
            // We handle CDT differently than open-pbx and DORBEDEX. Keeping this here until we have a unified PBX handling strategy.
            // ==
                
            if (traderButtonStateCache.ButtonViewModel is ICdtSpeedDialViewModel cdtsdVm)
            {
                // CDT Speed Dial type (CTRL).

                if (buttonBoardService.AudioDeviceManager.HoldRingDown)
                {
                    var cdt = cdtsdVm.LineAppearanceModel;
                    if (cdt != null)
                    {
                        // Holds only when every appearance is busy and the call can be held. The
                        // flag is cleared after this even if no hold happens or the line
                        // appearance is null. It is cleared by whichever press reaches here first,
                        // whether key down or key up.
                        if (cdt.State.IsAllBusy && cdt.CanHold)
                        {
                            cdt.CdtManager.HoldCall(cdt, InvokeSource.ButtonBoardSoftKey);
                        }
                    }

                    buttonBoardService.AudioDeviceManager.HoldRingDown = false;
                    return;
                }
                else if (buttonBoardService.AudioDeviceManager.Transfer)
                {
                    // Both key down and key up are passed on, with the button's line appearance as
                    // the call.
                    buttonBoardService.HandleCdtTransferKeyPressed(cdtsdVm.LineAppearanceModel, isKeyDown);
                    return;
                }
                else if (buttonBoardService.AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    // With a handset or microphone preselected, the call goes straight to that
                    // device. Only key down executes the command, and key up is consumed.
                    if (isKeyDown) cdtsdVm.InvokeCommand.Execute(buttonBoardService.AudioDeviceManager.PreSelectedDevice);
                    return;
                }
                else
                {
                    // When no hold, transfer or preselection applies, this only logs a KPI on key
                    // down for AlwaysBoxOn buttons. The press then falls through to the generic
                    // hardware press below.
                    if (((CloudDialToneSpeedDialTraderButtonStateCache) traderButtonStateCache).AlwaysBoxOn && isKeyDown)
                    {
                        LogService.Kpi("User initiated Box-On from Speed Dial on button board");
                    }
                }
            }
            else if (traderButtonStateCache.ButtonViewModel is ICdtExtensionAppearanceModel cdtAppearanceModel)
            {
                // CDT DND or Speed Dial raw extension type (SPD).

                if (buttonBoardService.AudioDeviceManager.HoldRingDown)
                {
                    // Follows the same rule as the speed dial branch: hold only when all
                    // appearances are busy and the call can be held, then clear the flag
                    // regardless.
                    if (cdtAppearanceModel.State.IsAllBusy && cdtAppearanceModel.CanHold)
                    {
                        cdtAppearanceModel.CdtManager.HoldCall(cdtAppearanceModel, InvokeSource.ButtonBoardSoftKey);
                    }

                    buttonBoardService.AudioDeviceManager.HoldRingDown = false;
                    return;
                }
                else if (buttonBoardService.AudioDeviceManager.Transfer)
                {
                    // Passes the extension appearance model itself, along with the key state.
                    buttonBoardService.HandleCdtTransferKeyPressed(cdtAppearanceModel, isKeyDown);
                    return;
                }
                else if (buttonBoardService.AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    // With a device preselected, key down runs the command for that device, and
                    // key up is consumed without action.
                    if (isKeyDown) cdtAppearanceModel.InvokeCommand.Execute(buttonBoardService.AudioDeviceManager.PreSelectedDevice);
                    return;
                }
            }

            // ==
            // End CDT handling.
            // ==

            if (traderButtonStateCache.ButtonViewModel is IHardwareButtonPressAware hwdPress && buttonBoardService.MappingService.Mappings.TryGetValue(buttonBoardButton.Mapping.BoardIndex, out IMapping mapping))
            {
                // The latching flag comes from the MappingService entry for this board index. If
                // the index has no mapping, or the view model is not press-aware, nothing happens.
                hwdPress.HardwarePress(isKeyDown, HardwareType.ButtonBoard, mapping.IsLatching);
            }
        }

        public override void OnTraderFloatButtonPressed(ITraderFloatCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // The default lookup key is the cache's C9Ref. For CDT trader state the extension
            // number is used instead, because that is the Id the mapping lookup below is given.
            string c9ref = traderCache.C9Ref;
            if (traderCache.State is CloudDialToneTraderButtonStateCache cdtTrader)
            {
                c9ref = ((ICdtExtensionAppearanceModel)cdtTrader.ButtonViewModel).ExtensionViewModel.ExtensionNumber;
            }

            // A float press acts only when its Id maps to at least one board index, and the first
            // index supplies the latching flag. Unlike OnTraderButtonPressed, there is no
            // preselected-device branch, so with no hold or transfer pending a CDT press goes
            // straight to the hardware press.
            List<int> matchingBoardIdx = buttonBoardService.MappingService.GetIndexesById(c9ref).ToList();
            if (matchingBoardIdx.Any())
            {
                // ==
                // Begin CDT handling.
                // We handle CDT differently than open-pbx and DORBEDEX. Keeping this here until we have a unified PBX handling strategy.
                // ==

                if (traderCache.State.ButtonViewModel is ICdtSpeedDialViewModel cdtsdVm)
                {
                    // CDT Speed Dial type (CTRL).

                    if (buttonBoardService.AudioDeviceManager.HoldRingDown)
                    {
                        var cdt = cdtsdVm.LineAppearanceModel;
                        if (cdt != null)
                        {
                            // Same hold rule as in the board button handler: hold only when all
                            // appearances are busy and the call can be held, then clear the flag.
                            if (cdt.State.IsAllBusy && cdt.CanHold)
                            {
                                cdt.CdtManager.HoldCall(cdt, InvokeSource.ButtonBoardSoftKey);
                            }
                        }

                        buttonBoardService.AudioDeviceManager.HoldRingDown = false;
                        return;
                    }
                    else if (buttonBoardService.AudioDeviceManager.Transfer)
                    {
                        // Forwards both key states with the speed dial's line appearance.
                        buttonBoardService.HandleCdtTransferKeyPressed(cdtsdVm.LineAppearanceModel, isKeyDown);
                        return;
                    }
                }
                else if (traderCache.State.ButtonViewModel is ICdtExtensionAppearanceModel cdtAppearanceModel)
                {
                    // CDT DND or Speed Dial raw extension type (SPD).
                    if (buttonBoardService.AudioDeviceManager.HoldRingDown)
                    {
                        // Same hold rule for extension appearance models.
                        if (cdtAppearanceModel.State.IsAllBusy && cdtAppearanceModel.CanHold)
                        {
                            cdtAppearanceModel.CdtManager.HoldCall(cdtAppearanceModel, InvokeSource.ButtonBoardSoftKey);
                        }

                        buttonBoardService.AudioDeviceManager.HoldRingDown = false;
                        return;
                    }
                    else if (buttonBoardService.AudioDeviceManager.Transfer)
                    {
                        buttonBoardService.HandleCdtTransferKeyPressed(cdtAppearanceModel, isKeyDown);
                        return;
                    }
                }

                // ==
                // End CDT handling.
                // ==

                if (traderCache.State.ButtonViewModel is IHardwareButtonPressAware isDownAware && buttonBoardService.MappingService.Mappings.TryGetValue(matchingBoardIdx.First(), out IMapping mapping))
                {
                    // Uses the mapping of the first matching board index.
                    isDownAware.HardwarePress(isKeyDown, HardwareType.ButtonBoard, mapping.IsLatching);
                }
            }
        }

        public override void OnTraderItemUpdated(string c9ref, IButtonBoardService buttonBoardService, bool requireFloatUpdate)
        {
            // Redraws every current button whose mapping Id equals c9ref before the dynamic
            // intercom slot is adjusted.
            var matchingButtons = buttonBoardService.Storage.CurrentButtons.Where(v => v.Mapping.Id == c9ref).ToList();
            foreach (var item in matchingButtons)
            {
                item.Refresh(buttonBoardService, Mode);
            }

            // DisplayedDynamicIcm holds at most one dynamic intercom c9ref, or an empty string
            // when none is shown. If this intercom should render, it takes the slot when the slot
            // is empty, refreshes the slot if it already owns it, and leaves the slot alone when
            // another intercom owns it.
            if (buttonBoardService.MappingService.IsDynamicIcm(c9ref))
            {
                if (buttonBoardService.StateService.ShouldRenderActiveDynamicIcm(c9ref))
                {
                    if (string.IsNullOrEmpty(buttonBoardService.Storage.DisplayedDynamicIcm))
                    {
                        buttonBoardService.Storage.DisplayedDynamicIcm = c9ref;
                        foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDynamicIntercomButton>())
                        {
                            button.Refresh(buttonBoardService, Mode);
                        }
                    }
                    else if (buttonBoardService.Storage.DisplayedDynamicIcm == c9ref)
                    {
                        foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDynamicIntercomButton>())
                        {
                            button.Refresh(buttonBoardService, Mode);
                        }
                    }
                }
                else
                {
                    // If this intercom should not render but owns the slot, the slot is handed to
                    // the first other dynamic intercom that should render. For example, with "A"
                    // shown and "A" no longer rendering, a rendering "B" takes the slot. If none
                    // is found, "A" keeps the slot and goes on to the check below.
                    if (buttonBoardService.Storage.DisplayedDynamicIcm == c9ref)
                    {
                        // See if we can find another icm in another state to render.
                        var dynamicIcms = buttonBoardService.MappingService.GetAllDynamicIcmC9refs();
                        foreach (string dyna in dynamicIcms)
                        {
                            if (dyna != c9ref && buttonBoardService.StateService.ShouldRenderActiveDynamicIcm(dyna))
                            {
                                buttonBoardService.Storage.DisplayedDynamicIcm = dyna;
                                foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDynamicIntercomButton>())
                                {
                                    button.Refresh(buttonBoardService, Mode);
                                }

                                break;
                            }
                        }
                    }

                    // This check is reached only if no other intercom took over. The slot is
                    // cleared when the intercom's state is Idle, URing or Offline, and in any
                    // other state it keeps the slot.
                    if (Equals(buttonBoardService.Storage.DisplayedDynamicIcm, c9ref))
                    {
                        var traderButtonStateCache = buttonBoardService.StateService.GetButtonStateCache(c9ref);
                        if (Equals(traderButtonStateCache.GetCurrentState(), IntercomState.Idle) ||
                            Equals(traderButtonStateCache.GetCurrentState(), IntercomState.URing) ||
                            Equals(traderButtonStateCache.GetCurrentState(), IntercomState.Offline))
                        {
                            buttonBoardService.Storage.DisplayedDynamicIcm = string.Empty;
                            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDynamicIntercomButton>())
                            {
                                button.Refresh(buttonBoardService, Mode);
                            }
                        }
                    }
                }
            }

            // Float placement and the redraw of float buttons run once, after all the item updates
            // above.
            if (requireFloatUpdate)
            {
                buttonBoardService.FloatService.CalculateFloatPosition(buttonBoardService.Storage.CurrentPage);

                var floatButtons = buttonBoardService.Storage.CurrentButtons.Where(x => x is ButtonBoardFloatButton);
                foreach (var floatButton in floatButtons)
                {
                    floatButton.Refresh(buttonBoardService, Mode);
                }
            }
        }

        public override void OnUnload(IButtonBoardService buttonBoardService)
        {
            // Clearing IsMenuPressed matters: if it stayed set, the next menu key down in this
            // mode would enter Menu mode at once instead of arming the 200 ms switch.
            buttonBoardService.Storage.ButtonPressTimeStamp = null;
            buttonBoardService.Storage.IsMenuPressed = false;

            // A source that has already been cancelled is left as it is, neither disposed nor
            // cleared.
            if (_dialPadCancellationTokenSource != null && !_dialPadCancellationTokenSource.IsCancellationRequested)
            {
                _dialPadCancellationTokenSource.Cancel();
                _dialPadCancellationTokenSource.Dispose();
                _dialPadCancellationTokenSource = null;
            }
        }

        public override void PressButton(int buttonBoxIndex, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Converts the hardware bit-array index plus the current page into a board index. The
            // matching button may not be found among CurrentButtons, and in that case null is
            // passed on to OnButtonPressed.
            int buttonIndex = TraderButton.FromBitArrayIndex(buttonBoxIndex, buttonBoardService.Storage.CurrentPage);
            var currentButton = buttonBoardService.Storage.CurrentButtons.FirstOrDefault(b => b.Mapping.BoardIndex == buttonIndex);
            OnButtonPressed(currentButton, buttonBoardService, isKeyDown);
        }

        public override void Refresh(IButtonBoardService buttonBoardService)
        {
            SyncBoardButtons(buttonBoardService);
            buttonBoardService.FloatService.CalculateFloatPosition(buttonBoardService.Storage.CurrentPage);
            // Turns the backlight on, passing the current page as a byte.
            buttonBoardService.Device.SwitchBacklight(true, (byte)buttonBoardService.Storage.CurrentPage);

            foreach (var item in buttonBoardService.Storage.CurrentButtons)
            {
                item.Refresh(buttonBoardService, Mode);
            }
        }

        public override void RefreshReplay(IButtonBoardService buttonBoardService)
        {
            // Only playback buttons are redrawn here, not the whole page.
            var buttons = buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardPlaybackButton>().ToList();
            foreach (var item in buttons)
            {
                item.Refresh(buttonBoardService, Mode);
            }
        }

        protected override void SyncBoardButtons(IButtonBoardService buttonBoardService)
        {
            // Rebuilds the list from scratch for the current page. Each viewable index gets either
            // a button made from its mapping or an empty button, so the list has one entry per
            // viewable index, in range order.
            buttonBoardService.Storage.CurrentButtons.Clear();

            var indexes = ButtonBox.ViewableRange(buttonBoardService.Storage.CurrentPage);

            foreach (var buttonIndex in indexes)
            {
                buttonBoardService.Storage.CurrentButtons.Add(
                    buttonBoardService.MappingService.Mappings.ContainsKey(buttonIndex) ?
                        buttonBoardService.MappingService.Mappings[buttonIndex].MakeButtonFromMapping() :
                        new ButtonBoardEmptyButton().Initialize(buttonIndex));
            }
        }

        private AudioDeviceTarget CalculateTargetDevice(IButtonBoardService buttonBoardService)
        {
            // Preselection is checked in this order: left handset, right handset, microphone. With
            // both the left handset and the microphone preselected, the result is LeftHandset, and
            // with nothing preselected it is None.
            if (buttonBoardService.AudioDeviceManager.IsLeftHandsetPreselected) return AudioDeviceTarget.LeftHandset;
            if (buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected) return AudioDeviceTarget.RightHandset;
            if (buttonBoardService.AudioDeviceManager.IsMicrophonePreselected) return AudioDeviceTarget.Microphone;
            return AudioDeviceTarget.None;
        }
    }
}
