/*
 * Implements the standard mode of a USB button board. It turns key events from the aux keys and
 * the mapped board buttons into page changes, mode switches, audio device preselection, published
 * events and PBX or CDT actions, and it redraws buttons when the state behind them changes. Its
 * handlers share state through buttonBoardService: Storage holds the current page, the current
 * button list, the menu-press flag and the displayed dynamic intercom, and AudioDeviceManager
 * holds the preselection, hold and transfer flags. Refresh rebuilds the button list for the
 * current page, recalculates float positions and turns on the backlight before refreshing each
 * button. Every mode switch asks the factory for the new mode, makes it current and then calls
 * Refresh on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.DeviceTypes.Enums;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Events;
using DrameNix.Common.Store;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb;
using QuabeVia.Components.ButtonBoard.UsbNew.Buttons;
using Prism.Events;
using DalbeDex.Common.Models;
using DrameNix.Common.Concurrency;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Modes
{
    /// <summary>
    /// Handlers in this mode act on key down and ignore key up, apart from the exceptions noted on
    /// each handler below.
    /// </summary>
    public class ButtonBoardStandardMode : ButtonBoardModeBase
    {
        /// <summary>
        /// The log service goes to the base class; the Kpi calls below use its LogService.
        /// </summary>
        public ButtonBoardStandardMode(ILogService logService) : base(logService)
        {
        }

        #region Overrides

        /// <summary>
        /// The factory and each button refresh receive this value, so buttons drawn through
        /// this.Mode render in standard style.
        /// </summary>
        public override ButtonBoardMode Mode => ButtonBoardMode.Standard;

        /// <summary>
        /// On key down this enters AdjustVolume mode through the base GoToMode helper, passing
        /// SilenceShout and SilenceShoutRingdown as the button types. The shout-down toggle button
        /// handler below does the same.
        /// </summary>
        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.AdjustVolume, ButtonType.SilenceShout, ButtonType.SilenceShoutRingdown);
            }
        }

        /// <summary>
        /// Moves one page forward and wraps past the last page. With MaxButtonBoardPages of 3, page
        /// 2 becomes 3 and page 3 becomes 1.
        /// </summary>
        public override void OnAuxDownArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.Storage.CurrentPage = buttonBoardService.Storage.CurrentPage == buttonBoardService.UserInfoCacheService.Value.MaxButtonBoardPages() ? 1 : buttonBoardService.Storage.CurrentPage + 1;
                // Float positions are reset before Refresh, so Refresh rebuilds the buttons and
                // floats for the new page.
                buttonBoardService.FloatService.ResetFloatsPostion();
                Refresh(buttonBoardService);
            }
        }

        /// <summary>
        /// Moves one page back and wraps below the first page. With MaxButtonBoardPages of 4, page
        /// 1 becomes 4 and page 3 becomes 2.
        /// </summary>
        public override void OnAuxUpArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.Storage.CurrentPage = buttonBoardService.Storage.CurrentPage == 1 ? buttonBoardService.UserInfoCacheService.Value.MaxButtonBoardPages() : buttonBoardService.Storage.CurrentPage - 1;
                buttonBoardService.FloatService.ResetFloatsPostion();
                Refresh(buttonBoardService);
            }
        }

        /// <summary>
        /// Each key down steps the handset preselection through a cycle: none, then left, then
        /// right, then none. A handset that is not USABLE is skipped.
        /// </summary>
        public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown)
                return;

            // With nothing preselected, the left handset is chosen if it is usable, otherwise the
            // right one. If neither is usable, nothing changes.
            if (!(buttonBoardService.AudioDeviceManager.IsLeftHandsetPreselected || buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected))
            {
                if (buttonBoardService.AudioDeviceManager.LeftHandset?.IsUsable is DeviceUsableMode.USABLE)
                {
                    buttonBoardService.AudioDeviceManager.IsLeftHandsetPreselected = true;
                    return;
                }

                if (buttonBoardService.AudioDeviceManager.RightHandset?.IsUsable is DeviceUsableMode.USABLE)
                {
                    buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected = true;
                    return;
                }
            }
            else if (buttonBoardService.AudioDeviceManager.IsLeftHandsetPreselected)
            {
                if (buttonBoardService.AudioDeviceManager.RightHandset?.IsUsable is DeviceUsableMode.USABLE)
                {
                    // The audio device manager clears left as right is set, so on the next press
                    // the right-only branch is reached and the cycle returns to none.
                    buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected = true;
                    return;
                }

                // The right handset cannot be used, so the cycle goes from left straight back to
                // none.
                buttonBoardService.AudioDeviceManager.IsLeftHandsetPreselected = false;
            }
            else if (buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected)
            {
                buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected = false;
            }
        }

        /// <summary>
        /// Flips HoldRingDown. The next trader button or trader float press on a CDT line uses the
        /// flag once and sets it back to false.
        /// </summary>
        public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.AudioDeviceManager.HoldRingDown = !buttonBoardService.AudioDeviceManager.HoldRingDown;
            }
        }

        /// <summary>
        /// Tells a single Menu press from a double press. The first press sets IsMenuPressed and
        /// waits 200 ms before switching to RecordReplaySecond. A second press while the flag is
        /// still set cancels that wait and opens Menu mode.
        /// </summary>
        public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                if (!buttonBoardService.Storage.IsMenuPressed)
                {
                    buttonBoardService.Storage.IsMenuPressed = true;
                    // Any earlier token source is disposed before it is replaced, so each first
                    // press gets a new token.
                    buttonBoardService.Storage.MenuPressCancellationTokenSource?.Dispose();
                    buttonBoardService.Storage.MenuPressCancellationTokenSource = new CancellationTokenSource();

                    // The closure captures this local instead of reading Storage again. The queued
                    // action then checks the token it was scheduled with, even if a later press
                    // has put another source into Storage.
                    var localTokenSource = buttonBoardService.Storage.MenuPressCancellationTokenSource;

                    // delay-before-transition to handle rapid button presses (a second press opens the menu)
                    buttonBoardService.TaskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(200), localTokenSource.Token, _ =>
                    {
                        // The switch is handed to the synchronizer's queue instead of being run
                        // directly in the delay continuation.
                        buttonBoardService.ButtonBoardSynchronizer.ConcurrentActionPriorityQueue.Enqueue(() =>
                        {
                            // This check covers a second press that arrives after the delay has
                            // fired but before the queued action runs. In that case the Menu
                            // switch has already happened and this action does nothing.
                            if (localTokenSource.IsCancellationRequested)
                            {
                                return;
                            }

                            var nextMode = buttonBoardService.Factory.GetMode(ButtonBoardMode.RecordReplaySecond);
                            buttonBoardService.Factory.SetCurrentMode(nextMode, buttonBoardService);
                            nextMode.Refresh(buttonBoardService);
                        });
                    });
                }
                else
                {
                    // The pending RecordReplaySecond switch is cancelled before Menu mode is set,
                    // so it cannot replace Menu a moment later.
                    buttonBoardService.Storage.MenuPressCancellationTokenSource?.Cancel();

                    var nextMode = buttonBoardService.Factory.GetMode(ButtonBoardMode.Menu);
                    buttonBoardService.Factory.SetCurrentMode(nextMode, buttonBoardService);
                    nextMode.Refresh(buttonBoardService);
                }
            }
        }

        /// <summary>
        /// Microphone preselection flips only on key down and only while the microphone is USABLE.
        /// </summary>
        public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown && buttonBoardService.AudioDeviceManager.Microphone?.IsUsable is DeviceUsableMode.USABLE)
            {
                buttonBoardService.AudioDeviceManager.IsMicrophonePreselected = !buttonBoardService.AudioDeviceManager.IsMicrophonePreselected;
            }

            // The preselection LEDs are set again on every call, including key up and a press that
            // changed nothing.
            buttonBoardService.Device.SetPreselectionLeds();
        }

        /// <summary>
        /// Publishes GlobalRelease with an empty string as the payload.
        /// </summary>
        public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.EventAggregator.GetEvent<GlobalRelease>().Publish(string.Empty);
            }
        }

        /// <summary>
        /// A registered CDT is checked first and returns at once. With both CDT and PBX registered,
        /// only the CDT transfer runs. Key up does nothing.
        /// </summary>
        public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown && buttonBoardService.Storage.IsCdtRegistered)
            {
                buttonBoardService.HandleCdtTransferKeyPressed(null, true);
                return;
            }

            if (isKeyDown && buttonBoardService.Storage.IsPbxRegistered)
            {
                // 10002 is passed as the PBX button index for transfer. While a transfer is in
                // progress no call is given. Otherwise the last active call is used, or no call
                // if there are no active calls.
                buttonBoardService.InvokePbxButtonPressed(new PbxButtonPressedParameter { Index = 10002, CallModel = buttonBoardService.AudioDeviceManager.Transfer ? null : buttonBoardService.Storage.ActiveCallModels.LastOrDefault() });
            }
        }

        /// <summary>
        /// This mode does not take this button. Calling it throws.
        /// </summary>
        public override void OnButtonBoardIndexButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Same action as OnAdjustVolumePressed: enters AdjustVolume mode on key down.
        /// </summary>
        public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.AdjustVolume, ButtonType.SilenceShout, ButtonType.SilenceShoutRingdown);
            }
        }

        /// <summary>
        /// After toggling global mute, the whole board is refreshed so every button shows the new
        /// mute state.
        /// </summary>
        public override void OnSilenceAllPressed(IButtonBoardService buttonBoardService, bool isPressed)
        {
            if (isPressed)
            {
                buttonBoardService.ToggleGlobalMute();
                Refresh(buttonBoardService);
            }
        }

        /// <summary>
        /// Mute mode opens only on key down with a registered PBX. It passes C2CPrivacy as the
        /// button type.
        /// </summary>
        public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (!isKeyDown || !buttonBoardService.Storage.IsPbxRegistered)
            {
                return;
            }
            GoToMode(buttonBoardService, ButtonBoardMode.Mute, ButtonType.C2CPrivacy);
        }

        /// <summary>
        /// Flips FocusMode and logs a KPI line that shows the new value, On or Off.
        /// </summary>
        public override void OnFocusModePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.ButtonStore.FocusMode = !buttonBoardService.ButtonStore.FocusMode;
                LogService.Kpi($"User pressed Focus button on button board. Focus Mode {(buttonBoardService.ButtonStore.FocusMode ? "On" : "Off")}");
            }
        }

        /// <summary>
        /// Publishes ToggleC2CPrivacy with a null payload. This handler does not touch the buttons.
        /// </summary>
        public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.EventAggregator.GetEvent<ToggleC2CPrivacy>().Publish(null);
            }
        }

        /// <summary>
        /// Redraws with the factory's current mode instead of this.Mode, so the buttons match
        /// whichever mode is active when the update comes in. The same pattern is used in the other
        /// single-type update handlers.
        /// </summary>
        public override void OnC2CPrivacyUpdated(IButtonBoardService buttonBoardService)
        {
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardC2CPrivacyButton>())
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        /// <summary>
        /// Logs a KPI line, then sends fixed index 10003 to the PBX with no call model.
        /// </summary>
        public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                LogService.Kpi("Conference used");
                buttonBoardService.InvokePbxButtonPressed(new PbxButtonPressedParameter { Index = 10003 });
            }
        }

        /// <summary>
        /// If no dynamic intercom is displayed, this toggles the dynamic group intercom dial pad
        /// for the preselected device. Otherwise the press goes to the displayed intercom's view
        /// model as a latching hardware press.
        /// </summary>
        [Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                var dynamicIPMhasappeared = !string.IsNullOrEmpty(buttonBoardService.Storage.DisplayedDynamicIcm);
                if (isKeyDown && !dynamicIPMhasappeared)
                {
                    buttonBoardService.ToggleDynamicGroupIntercomDialPad(CalculateTargetDevice(buttonBoardService));
                }
                else if (dynamicIPMhasappeared)
                {
                    // Nothing happens if there is no state cache for the displayed reference or if
                    // its view model is not IHardwareButtonPressAware.
                    var dynamicIPMState =
                        buttonBoardService.StateService.GetButtonStateCache(buttonBoardService.Storage
                            .DisplayedDynamicIcm);
                    (dynamicIPMState?.ButtonViewModel as IHardwareButtonPressAware)?.HardwarePress(isKeyDown, HardwareType.TraderButtonBoard, true);
                }
            }
        }

        [Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryButtonChanged(IButtonBoardService buttonBoardService)
        {
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDynamicIntercomButton>())
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        /// <summary>
        /// The dial pad opens on the device chosen by CalculateTargetDevice, or with
        /// AudioDeviceTarget.None if nothing is preselected.
        /// </summary>
        public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.ToggleDialPad(ToggleDialToneDialPadFrom.DialPadQuickLaunchKey, CalculateTargetDevice(buttonBoardService));
            }
        }

        public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Do nothing
        }

        /// <summary>
        /// Page buttons pass Standard to the base GoToPage helper as the mode to use.
        /// </summary>
        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToPage(buttonBoardButton, buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        /// <summary>
        /// The board-level press is reported for both key down and key up. Group mappings also
        /// forward the press to the group item, with the mapping's latching flag.
        /// </summary>
        public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            buttonBoardService.InvokeButtonPressed(buttonBoardButton.Mapping.BoardIndex, isKeyDown);

            if (buttonBoardButton.Mapping.Type == MappingType.Group)
            {
                var dialPadItem = buttonBoardService.GetGroupById(buttonBoardButton.Mapping.Id);
                // If no group has this id, the press stops here. The cast below throws if the
                // group item does not implement IHardwareButtonPressAware.
                if (dialPadItem == null)
                {
                    return;
                }

                ((IHardwareButtonPressAware)dialPadItem).HardwarePress(isKeyDown, HardwareType.TraderButtonBoard, buttonBoardButton.Mapping.IsLatching);
            }
        }

        /// <summary>
        /// Several board positions can map to the same reference, and each one is refreshed. ToList
        /// makes the loop run over a copy of the matches.
        /// </summary>
        public override void OnGroupItemUpdated(string c9ref, IButtonBoardService buttonBoardService)
        {
            foreach (var button in buttonBoardService.Storage.CurrentButtons.Where(v => v.Mapping.Id == c9ref).ToList())
            {
                button.Refresh(buttonBoardService, Mode);
            }
        }

        /// <summary>
        /// On key down this toggles intercom do-not-disturb in the DND service. The button redraw
        /// happens separately in OnIntercomDndUpdated.
        /// </summary>
        public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.DndService.ToggleIntercomDnd();
            }
        }

        public override void OnIntercomDndUpdated(IButtonBoardService buttonBoardService)
        {
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardIntercomDndButton>())
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        /// <summary>
        /// Redraws only the dial pad launch buttons, in the factory's current mode.
        /// </summary>
        public override void OnDialPadStateUpdated(IButtonBoardService buttonBoardService)
        {
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDialPadLaunchButton>())
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        /// <summary>
        /// Sends fixed index 10004 to the PBX with no call model.
        /// </summary>
        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.InvokePbxButtonPressed(new PbxButtonPressedParameter { Index = 10004 });
            }
        }

        public override void OnC2CDnDChanged(IButtonBoardService buttonBoardService)
        {
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardC2CDndButton>())
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        /// <summary>
        /// PbxCalculator turns the board index into a parameter. The parameter goes to the PBX only
        /// if it has a call, an extension, a contact id or a non-zero index. A result with none of
        /// these drops the press.
        /// </summary>
        public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
        {
            if (isKeyDown)
            {
                var pbxButtonPressedParam = buttonBoardService.PbxCalculator.HandleButtonPress(buttonBoardButton.Mapping.BoardIndex);
                if (pbxButtonPressedParam.CallModel != null || !string.IsNullOrEmpty(pbxButtonPressedParam.Extension) || !string.IsNullOrEmpty(pbxButtonPressedParam.ContactId) || pbxButtonPressedParam.Index != 0)
                {
                    buttonBoardService.InvokePbxButtonPressed(pbxButtonPressedParam);
                }
            }
        }

        /// <summary>
        /// Same filter as OnPbxButtonPressed, but the board index comes from the float's current
        /// state instead of the button mapping.
        /// </summary>
        public override void OnPbxFloatButtonPressed(PbxCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                var pbxButtonPressedParam = buttonBoardService.PbxCalculator.HandleButtonPress(pbxCache.CurrentState.BoardIndex);
                if (pbxButtonPressedParam.CallModel != null || !string.IsNullOrEmpty(pbxButtonPressedParam.Extension) || !string.IsNullOrEmpty(pbxButtonPressedParam.ContactId) || pbxButtonPressedParam.Index != 0)
                {
                    buttonBoardService.InvokePbxButtonPressed(pbxButtonPressedParam);
                }
            }
        }

        /// <summary>
        /// Same rebuild as Refresh but without the backlight call. The buttons are recreated from
        /// the mappings and then all of them are redrawn.
        /// </summary>
        public override void OnPbxItemsUpdated(IButtonBoardService buttonBoardService)
        {
            SyncBoardButtons(buttonBoardService);
            buttonBoardService.FloatService.CalculateFloatPosition(buttonBoardService.Storage.CurrentPage);
            foreach (var button in buttonBoardService.Storage.CurrentButtons)
            {
                button.Refresh(buttonBoardService, this.Mode);
            }
        }

        public override void OnPbxItemUpdated(IPbxCallItem item, IEnumerable<PbxButtonBoxPrintItem> printItems, IButtonBoardService buttonBoardService,
                                              bool isDisconnected, bool requireFloatUpdate)
        {
            //The item passed in is the change has occured to,
            //all of the causes of PBX buttons and PBX floats need to have their state caches refreshed.
            foreach (var printItem in printItems)
            {
                // Null print items are skipped. Print items with no matching button on the current
                // page change nothing, because of the null-conditional Refresh.
                if (printItem is null) continue;

                buttonBoardService.Storage.CurrentButtons.FirstOrDefault(v => v.Mapping.BoardIndex == printItem.BoardIndex)?.Refresh(buttonBoardService, this.Mode);
                // The float recalculation sits inside the loop, so it runs once for each non-null
                // print item. With three items it runs three times.
                if (requireFloatUpdate)
                {
                    buttonBoardService.FloatService.CalculateFloatPosition(buttonBoardService.Storage.CurrentPage);
                    foreach (var floatButton in buttonBoardService.Storage.CurrentButtons.Where(x => x is ButtonBoardFloatButton))
                    {
                        floatButton.Refresh(buttonBoardService, this.Mode);
                    }
                }
            }
        }

        /// <summary>
        /// Only key down is reported for playback. Key up is not passed on.
        /// </summary>
        public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.InvokeButtonPressed(buttonBoardButton.Mapping.BoardIndex, isKeyDown);
            }
        }

        /// <summary>
        /// Enters Ringdown mode with RingdownPrivacy as the button type.
        /// </summary>
        public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.Ringdown, ButtonType.RingdownPrivacy);
            }
        }

        /// <summary>
        /// Redraws only the ringdown privacy buttons, in the factory's current mode.
        /// </summary>
        public override void OnRingdownPrivacyUpdated(IButtonBoardService buttonBoardService)
        {
            foreach (var button in buttonBoardService.Storage.CurrentButtons.Where(b => b is ButtonBoardRingDownPrivacyButton))
            {
                button.Refresh(buttonBoardService, buttonBoardService.Factory.CurrentMode.Mode);
            }
        }

        /// <summary>
        /// This mode does not take this event. Calling it throws.
        /// </summary>
        public override void OnSilenceAllAudioBroadcast(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Enters SilenceShout mode with GlobalMute and SilenceShoutRingdown as the button types.
        /// </summary>
        public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                GoToMode(buttonBoardService, ButtonBoardMode.SilenceShout, ButtonType.GlobalMute, ButtonType.SilenceShoutRingdown);
            }
        }

        /// <summary>
        /// The state cache is looked up by the mapping id. For CDT speed dial and extension view
        /// models, three steps are tried in order: a pending ring-down hold, then a transfer in
        /// progress, then a preselected device. The first step that applies ends the handling. If
        /// none applies, the press falls through to the generic hardware press at the end.
        /// </summary>
        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            var state = buttonBoardService.StateService.GetButtonStateCache(buttonBoardButton.Mapping.Id);

            if (state.ButtonViewModel is ICdtSpeedDialViewModel speedDial)
            {
                if (buttonBoardService.AudioDeviceManager.HoldRingDown)
                {
                    var activeLine = speedDial.LineAppearanceModel;

                    // A null line counts as not busy, because null == true is false. A call is
                    // held only when every appearance is busy and the line allows hold.
                    if (activeLine?.State.IsAllBusy == true && activeLine.CanHold)
                    {
                        activeLine.CdtManager.HoldCall(activeLine);
                    }

                    // Resetting the hold if ring down key hold is pressed
                    buttonBoardService.AudioDeviceManager.HoldRingDown = false;
                    return;
                }

                if (buttonBoardService.AudioDeviceManager.Transfer)
                {
                    var activeLine = speedDial.LineAppearanceModel;
                    buttonBoardService.HandleCdtTransferKeyPressed(activeLine, isKeyDown);
                    return;
                }

                // With a device preselected, key down runs the invoke command on that device and
                // key up returns without doing anything. Neither edge reaches the generic press
                // below.
                if (buttonBoardService.AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    if (isKeyDown) speedDial.InvokeCommand.Execute(buttonBoardService.AudioDeviceManager.PreSelectedDevice);
                    return;
                }

                // The cast expects the state behind a speed dial view model to be a
                // CloudDialToneSpeedDialTraderButtonStateCache and throws otherwise. The Box-On
                // KPI is logged only on key down.
                var casted = (CloudDialToneSpeedDialTraderButtonStateCache)state;
                if (casted.AlwaysBoxOn && isKeyDown)
                {
                    LogService.Kpi("User initiated Box-On from Speed Dial on button board");
                }
            }
            else if (state.ButtonViewModel is ICdtExtensionAppearanceModel extensionModel)
            {
                // Same hold, transfer and preselection order as the speed dial branch, applied
                // directly to the extension model.
                if (buttonBoardService.AudioDeviceManager.HoldRingDown)
                {
                    if (extensionModel.State.IsAllBusy && extensionModel.CanHold)
                    {
                        extensionModel.CdtManager.HoldCall(extensionModel);
                    }

                    // Resetting the hold if ring down key hold is pressed
                    buttonBoardService.AudioDeviceManager.HoldRingDown = false;
                    return;
                }

                if (buttonBoardService.AudioDeviceManager.Transfer)
                {
                    buttonBoardService.HandleCdtTransferKeyPressed(extensionModel, isKeyDown);
                    return;
                }

                if (buttonBoardService.AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    if (isKeyDown) extensionModel.InvokeCommand.Execute(buttonBoardService.AudioDeviceManager.PreSelectedDevice);
                    return;
                }
            }

            // The generic press takes the latching flag from the mapping at this button's board
            // index. If that index is not mapped, nothing happens.
            if (state.ButtonViewModel is IHardwareButtonPressAware aware && buttonBoardService.MappingService.Mappings.TryGetValue(buttonBoardButton.Mapping.BoardIndex, out var mapping))
            {
                aware.HardwarePress(isKeyDown, HardwareType.TraderButtonBoard, mapping.IsLatching);
            }
        }

        /// <summary>
        /// Handles a press on a float, which carries a trader cache instead of a board button. Only
        /// the hold and transfer steps are checked here, and otherwise the press falls to the
        /// generic hardware press.
        /// </summary>
        public override void OnTraderFloatButtonPressed(TraderCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // For CDT trader floats the lookup key becomes the extension number, because the
            // mappings are indexed by that number rather than by the DORBEDEX reference. The cast
            // assumes a CdtExtensionAppearanceModel.
            var c9ref = traderCache.C9Ref;
            if (traderCache.State is CloudDialToneTraderButtonStateCache casted)
            {
                c9ref = ((CdtExtensionAppearanceModel)casted.ButtonViewModel).ExtensionViewModel.ExtensionNumber;
            }

            // If no board index maps to the lookup key, the float press is ignored.
            var indexes = buttonBoardService.MappingService.GetIndexesById(c9ref).ToList();
            if (indexes.Any())
            {
                if (traderCache.State.ButtonViewModel is ICdtSpeedDialViewModel speedDial)
                {
                    if (buttonBoardService.AudioDeviceManager.HoldRingDown)
                    {
                        var activeLine = speedDial.LineAppearanceModel;

                        if (activeLine?.State.IsAllBusy == true && activeLine.CanHold)
                        {
                            activeLine.CdtManager.HoldCall(activeLine);
                        }

                        // Resetting the hold if ring down key hold is pressed
                        buttonBoardService.AudioDeviceManager.HoldRingDown = false;
                        return;
                    }

                    if (buttonBoardService.AudioDeviceManager.Transfer)
                    {
                        var activeLine = speedDial.LineAppearanceModel;
                        buttonBoardService.HandleCdtTransferKeyPressed(activeLine, isKeyDown);
                        return;
                    }
                }
                else if (traderCache.State.ButtonViewModel is ICdtExtensionAppearanceModel extensionModel)
                {
                    if (buttonBoardService.AudioDeviceManager.HoldRingDown)
                    {
                        if (extensionModel.State.IsAllBusy && extensionModel.CanHold)
                        {
                            extensionModel.CdtManager.HoldCall(extensionModel);
                        }

                        // Resetting the hold if ring down key hold is pressed
                        buttonBoardService.AudioDeviceManager.HoldRingDown = false;
                        return;
                    }

                    if (buttonBoardService.AudioDeviceManager.Transfer)
                    {
                        buttonBoardService.HandleCdtTransferKeyPressed(extensionModel, isKeyDown);
                        return;
                    }
                }

                // When several board indexes share the reference, the latching flag comes from the
                // first one.
                if (traderCache.State.ButtonViewModel is IHardwareButtonPressAware tempAware2 && buttonBoardService.MappingService.Mappings.TryGetValue(indexes.First(), out var mapping))
                {
                    tempAware2.HardwarePress(isKeyDown, HardwareType.TraderButtonBoard, mapping.IsLatching);
                }
            }
        }

        /// <summary>
        /// Redraws the buttons that show this reference, then updates the one dynamic intercom
        /// slot, DisplayedDynamicIcm, where an empty value means none is shown. An intercom that
        /// should be shown takes the slot only if the slot is empty. When the shown intercom stops
        /// being active, the slot passes to the first other dynamic intercom that should render. If
        /// none does, the slot is cleared once the intercom is Idle, URing or Offline.
        /// </summary>
        public override void OnTraderItemUpdated(string c9ref, IButtonBoardService buttonBoardService, bool requireFloatUpdate)
        {
            foreach (var button in buttonBoardService.Storage.CurrentButtons.Where(v => v.Mapping.Id == c9ref).ToList())
            {
                button.Refresh(buttonBoardService, this.Mode);
            }

            if (buttonBoardService.MappingService.IsDynamicIcm(c9ref))
            {
                // If a different intercom already holds the slot, this active one is not shown and
                // the slot is left as it is.
                if (buttonBoardService.StateService.ShouldRenderActiveDynamicIcm(c9ref))
                {
                    if (string.IsNullOrEmpty(buttonBoardService.Storage.DisplayedDynamicIcm))
                    {
                        buttonBoardService.Storage.DisplayedDynamicIcm = c9ref;
                        foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDynamicIntercomButton>())
                        {
                            button.Refresh(buttonBoardService, this.Mode);
                        }
                    }
                    else if (buttonBoardService.Storage.DisplayedDynamicIcm == c9ref)
                    {
                        foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDynamicIntercomButton>())
                        {
                            button.Refresh(buttonBoardService, this.Mode);
                        }
                    }
                }
                else
                {
                    if (buttonBoardService.Storage.DisplayedDynamicIcm == c9ref)
                    {
                        // For example, if A is shown, A stops rendering and B should render, the
                        // slot moves to B and the scan stops at B.
                        foreach (var allKey in buttonBoardService.MappingService.GetAllDynamicIcmC9refs())
                        {
                            if (allKey != c9ref)
                            {
                                if (buttonBoardService.StateService.ShouldRenderActiveDynamicIcm(allKey))
                                {
                                    buttonBoardService.Storage.DisplayedDynamicIcm = allKey;
                                    //need to refresh for multiple dynamic ipms
                                    foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDynamicIntercomButton>())
                                    {
                                        button.Refresh(buttonBoardService, this.Mode);
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    // This is reached with the slot still on this reference only when no other
                    // intercom took it over. object.Equals also copes with a null slot.
                    if (Equals(buttonBoardService.Storage.DisplayedDynamicIcm, c9ref))
                    {
                        //if dynamic icm has ended the active call, get rid of the dynamicIPM flyout panel
                        if (Equals(buttonBoardService.StateService.GetButtonStateCache(c9ref).GetCurrentState(),
                                    IntercomState.Idle)
                            || Equals(buttonBoardService.StateService.GetButtonStateCache(c9ref).GetCurrentState(),
                                    IntercomState.URing)
                            || Equals(buttonBoardService.StateService.GetButtonStateCache(c9ref).GetCurrentState(),
                                    IntercomState.Offline))
                        {
                            buttonBoardService.Storage.DisplayedDynamicIcm = string.Empty;
                            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardDynamicIntercomButton>())
                            {
                                button.Refresh(buttonBoardService, this.Mode);
                            }
                        }
                    }
                }
            }

            // Recalculates float positions for the current page and redraws every float button.
            if (requireFloatUpdate)
            {
                buttonBoardService.FloatService.CalculateFloatPosition(buttonBoardService.Storage.CurrentPage);
                foreach (var floatButton in buttonBoardService.Storage.CurrentButtons
                                    .Where(x => x is ButtonBoardFloatButton))
                {
                    floatButton.Refresh(buttonBoardService, this.Mode);
                }
            }
        }

        /// <summary>
        /// Clears the press timestamp and the menu flag, so the next Menu press after this mode
        /// loads again takes the first-press path.
        /// </summary>
        public override void OnUnload(IButtonBoardService buttonBoardService)
        {
            buttonBoardService.Storage.ButtonPressTimeStamp = null;
            buttonBoardService.Storage.IsMenuPressed = false;

            // The dial pad token source is cancelled and disposed only while it is still live, and
            // then the reference is dropped.
            if (_dialPadCancellationTokenSource != null && !_dialPadCancellationTokenSource.IsCancellationRequested)
            {
                _dialPadCancellationTokenSource.Cancel();
                _dialPadCancellationTokenSource.Dispose();
                _dialPadCancellationTokenSource = null;
            }
        }

        /// <summary>
        /// The raw index is converted to a board index for the current page. The button is null if
        /// no current button has that index, and it is passed to OnButtonPressed as is.
        /// </summary>
        public override void PressButton(int buttonBoxIndex, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            var buttonIndex = TraderButton.FromBitArrayIndex(buttonBoxIndex, buttonBoardService.Storage.CurrentPage);
            var button = buttonBoardService.Storage.CurrentButtons.FirstOrDefault(b => b.Mapping.BoardIndex == buttonIndex);
            OnButtonPressed(button, buttonBoardService, isKeyDown);
        }

        /// <summary>
        /// Order matters here. The button list is rebuilt first, then float positions are
        /// recalculated, so each button refresh reads the new page.
        /// </summary>
        public override void Refresh(IButtonBoardService buttonBoardService)
        {
            SyncBoardButtons(buttonBoardService);
            buttonBoardService.FloatService.CalculateFloatPosition(buttonBoardService.Storage.CurrentPage);
            // Turns the backlight on, with the page number cast to a byte.
            buttonBoardService.Device.SwitchBacklight(true, (byte)buttonBoardService.Storage.CurrentPage);
            foreach (var button in buttonBoardService.Storage.CurrentButtons)
            {
                button.Refresh(buttonBoardService, this.Mode);
            }
        }

        /// <summary>
        /// Redraws only the playback buttons. ToList takes a copy first.
        /// </summary>
        public override void RefreshReplay(IButtonBoardService buttonBoardService)
        {
            foreach (var button in buttonBoardService.Storage.CurrentButtons.OfType<ButtonBoardPlaybackButton>().ToList())
            {
                button.Refresh(buttonBoardService, this.Mode);
            }
        }
        #endregion Overrides

        /// <summary>
        /// Replaces the contents of CurrentButtons with one button for each viewable index of the
        /// current page. Mapped indexes get a button made from their mapping, and unmapped ones get
        /// an empty button that keeps its index. The list always ends up the same size as the
        /// viewable range.
        /// </summary>
        protected override void SyncBoardButtons(IButtonBoardService buttonBoardService)
        {
            buttonBoardService.Storage.CurrentButtons.Clear();
            var buttonBoxIndexRange = ButtonBox.ViewableRange(buttonBoardService.Storage.CurrentPage);
            foreach (var bitArrayIndex in buttonBoxIndexRange)
            {
                buttonBoardService.Storage.CurrentButtons.Add(buttonBoardService.MappingService.Mappings.ContainsKey(bitArrayIndex)
                                                            ? buttonBoardService.MappingService.Mappings[bitArrayIndex].MakeButtonFromMapping()
                                                            : new ButtonBoardEmptyButton().Initialize(bitArrayIndex));
            }
        }

        /// <summary>
        /// Preselection priority is left handset, then right handset, then microphone. With the
        /// left handset and the microphone both preselected, the result is Handset1. With nothing
        /// preselected, the result is None.
        /// </summary>
        private AudioDeviceTarget CalculateTargetDevice(IButtonBoardService buttonBoardService)
        {
            if (buttonBoardService.AudioDeviceManager.IsLeftHandsetPreselected)
            {
                return AudioDeviceTarget.Handset1;
            }

            if (buttonBoardService.AudioDeviceManager.IsRightHandsetPreselected)
            {
                return AudioDeviceTarget.Handset2;
            }

            if (buttonBoardService.AudioDeviceManager.IsMicrophonePreselected)
            {
                return AudioDeviceTarget.Microphone;
            }

            return AudioDeviceTarget.None;
        }
        /// <summary>
        /// OnUnload cancels and clears this token source.
        /// </summary>
        private CancellationTokenSource _dialPadCancellationTokenSource;
    }
}
