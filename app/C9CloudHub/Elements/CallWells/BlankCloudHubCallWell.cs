/*
 * Turns an audio device's empty call well into either an idle display or a live dial-pad display.
 * Sync recomputes whether the dial pad has a non-empty entry for this device and caches that in
 * _isDialPad. ToCloudHubPacket, the right-hand press and GenerateNavigators all read that cached
 * flag, so Sync must run first for them to match the current dial pad state. Idle text comes from
 * GetIdleCallWellText, which prefers a selected line, then an "AVAILABLE" message, then the base
 * text. The release key cancels volume mode or undoes the preselect and dial pad. Volume goes
 * through the service's master volume controller.
 */
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.Intercom.CallWell;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Navigators;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Services;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Threading;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Elements.CallWells;


namespace C9CloudHub.Elements.CallWells
{
    public class BlankCloudHubCallWell : CloudHubCallWellBase<StaticWellItem>, IDialPadProgressAware
    {

        #region private members

        // - To show the entry in idle state, call well identifies it is dial pad or not. 
        private bool _isDialPad;
        #endregion

        public BlankCloudHubCallWell(ILogService logService, StaticWellItem callWellItem, ITaskFactory taskFactory)
            : base(logService, callWellItem, taskFactory)
        {
           
        }

        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            // Starts with no flags, so an unchanged dial pad state returns a result that asks for
            // no refresh.
            CloudHubCallWellSyncResult result = default(CloudHubCallWellSyncResult);

            //to identify the call well is dial pad currently or not and if it's changed then change idle mode. 
            var isDialPad = cloudHubService.Storage.DialPadDevice == DeviceTarget && !string.IsNullOrEmpty(Underlying.CloudHubService.Storage.DialPadEntry);
            if (_isDialPad != isDialPad)
            {
                _isDialPad = isDialPad;
                // GenerateNavigators picks Send or blank from this flag, so a change asks for
                // navigators to be rebuilt rather than only the UI redrawn.
                result |= CloudHubCallWellSyncResult.RefreshNavigators;
            }

            return result;
        }

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int rowNumber)
        {
            // Dial pad mode builds its own packet and returns early; the base idle packet is not
            // built on this path.
            if (_isDialPad)
            {
                // get dial pad entry item.
                var dialPadEnty = cloudHubService.ButtonStore.GetTraderDialPadService().GetCallWellDialToneDialPadItem();

                // get the full packet.
                var packet = GenerateDialPadCallWellPacket(cloudHubService, rowNumber);

                // the label marked entry extension button label; with no extension or no appearance
                // the label is empty.
                var label = dialPadEnty?.DialPadButtonPad.SelectedExtension?.Appearances.FirstOrDefault()?.ButtonLabel ?? string.Empty;
                // Labels over 15 characters are cut to 12, trailing spaces are trimmed, and "..."
                // is appended. A 20-character label becomes at most 15 characters, while a label
                // of exactly 15 characters is kept whole.
                var displayLabel = label.Length > 15
                    ? label.Substring(0, 12).TrimEnd() + "..."
                    : label;
                packet.Label = displayLabel.GetBytes(Constants.CALLWELL_LABEL_MAX_CHARS, true);

                // get the progress text 
                packet.Info1 = cloudHubService.GetDialPadProgress(DeviceTarget, CONF_TRANSFER_CALLWELL_TEXT).GetBytes(Constants.CALLWELL_INFO1_MAX_CHARS, true);

                // get entry or selected extension number.
                packet.Info2 = dialPadEnty?.DialPadButtonPad.SelectedExtension?.ExtensionNumber.GetBytes(Constants.CALLWELL_INFO2_MAX_CHARS, true) ?? Array.Empty<byte>();
                packet.Info3 = DeviceTarget.ToShortString().GetBytes(Constants.CALLWELL_INFO3_MAX_CHARS, true);
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.LightGrayComplimentary];
                //Used for dial pad call wells to show the backspace icon
                packet.RightIcon = (int)CloudHubSettings.Icon.BackSpace;

                return packet;
            }

            // if idle state is created from base object, then return it after assigning the label.
            var basePacket = base.ToCloudHubPacket(cloudHubService, rowNumber);
            // Only a SimpleCallWellUsbPacket gets its label replaced by the dial pad progress text
            // built around the idle text. Any other packet type from the base is returned as
            // built.
            if (basePacket is SimpleCallWellUsbPacket)
            {
                var idlePacket = (SimpleCallWellUsbPacket)basePacket;
                // GetIdleCallWellText is this class's override, so a selected line or an
                // "AVAILABLE" message is what is wrapped here.
                idlePacket.Label = cloudHubService.GetDialPadProgress(DeviceTarget, GetIdleCallWellText(cloudHubService)).GetBytes(Constants.CALLWELL_SIMPLE_LABEL_MAX_CHARS, true);
                return idlePacket;
            }

            return basePacket;
        }

        public override bool IsBlank { get { return true; } }

        #region button press handling
        
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            // no implementation
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            // Only the press acts; the key's release event is ignored, so one press deletes once.
            if (!isPressed) return;

            if (_isDialPad)
            {
                // Backspace key pressed.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _logService.Kpi("Backspace key used on CloudHub.");
                    cloudHubService.DialPadDelete(DeviceTarget);
                }));               
            }
        }

        #endregion

        #region volume handling
        protected override int VolumeStep { get { return 9; } }

        protected override string GetIdleCallWellText(ICloudHubService cloudHubService)
        {
            // first check to see if the display is of it's devicetarget type.
            if (cloudHubService.Storage.PreSelectedDevice == DeviceTarget || cloudHubService.Storage.DialPadDevice == DeviceTarget)
            {
                // get dial pad entry item.
                var dialPadEntry = cloudHubService.ButtonStore.GetTraderDialPadService().GetCallWellDialToneDialPadItem();

                // white extension preselected then this would be the idle text.
                if (dialPadEntry != null && dialPadEntry.DialPadButtonPad.IsALineAppearanceSelected)
                {
                    // Only reached when a line appearance is selected. For example, extension 4021
                    // with first appearance label "Desk" gives "4021 - DESK".
                    return $"{dialPadEntry.DialPadButtonPad.SelectedExtension.ExtensionNumber} - {dialPadEntry.DialPadButtonPad.SelectedExtension.Appearances.First().ButtonLabel}".ToUpper();
                }

                // otherwise show available message
                if (DeviceTarget == AudioDeviceTarget.LeftHandset)
                {
                    return "LEFT HANDSET AVAILABLE";
                }
                else if (DeviceTarget == AudioDeviceTarget.RightHandset)
                {
                    return "RIGHT HANDSET AVAILABLE";
                }
                else if (DeviceTarget == AudioDeviceTarget.Microphone)
                {
                    return "MICROPHONE AVAILABLE";
                }
            }

            return base.GetIdleCallWellText(cloudHubService);
        }

        public override bool IsMatched(IDialPadItem item)
        {
            // for idle call well we ignore. dramenix handles it
            return false;
        }

        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // Send fills the third slot only while a dial pad entry is active for this device; the
            // first two slots are history and blank either way.
            var trxCloudHubNavigator = _isDialPad ? CloudHubSendNavigator.Instance : CloudHubBlankNavigator.Instance;
            return new CloudHubPageNavigators(CloudHubHistoryNavigator.Instance,
                                              CloudHubBlankNavigator.Instance,
                                              trxCloudHubNavigator);
        }

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            // Reads through the concrete CloudHubService type; any other ICloudHubService
            // implementation makes this cast throw InvalidCastException.
            return ((C9CloudHub.Services.CloudHubService)cloudHubService).MasterVolumeController.MasterVolume;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            ((C9CloudHub.Services.CloudHubService)cloudHubService).MasterVolumeController.MasterVolume = volume;

            // The Kpi entry says Up or Down from the increasing flag and is written after the new
            // volume is set.
            _logService.Kpi("Volume " + (increasing ? "Up" : "Down") + " key pressed in idle state on CloudHub");
        }

        protected override int MaxVolume
        {
            get { return 100; }
        }
        #endregion

        #region release handling

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            // Volume mode takes priority: release then only cancels it, leaving the preselect and
            // dial pad untouched.
            if (IsVolumeMode)
            {
                cloudHubService.TryCancelCallWellVolumeMode(this, CancellationId);
            }
            else
            {
                // The two checks are independent, so a device that is both preselected and holding
                // the dial pad has its preselect released and the dial pad closed.
                if (cloudHubService.Storage.PreSelectedDevice == DeviceTarget)
                {
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }
                if (cloudHubService.Storage.DialPadDevice == DeviceTarget)
                {
                    // close dial pad, we are leaving without committing!
                    cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);
                }
            }

            // log kpi
            _logService.Kpi("Release key used in idle state on CloudHub.");
        }
        #endregion
    }
}
