/*
 * Drives a CloudHub call well that holds no call. It shows idle or dial pad text, turns the right
 * button into dial pad backspace and ties the volume keys to the master volume. Sync must run
 * before the packet, press and navigator methods, because it sets _isDialPad, and that flag picks
 * the dial pad packet, enables backspace and chooses the send navigator. The release key cancels
 * volume mode, or clears the preselect and dial pad state held for this well's device target. Each
 * user action is logged as a KPI.
 */
using System;
using System.Linq;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.CallWell;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    public class BlankCloudHubCallWell : CloudHubCallWellBase<StaticWellItem>, IDialPadProgressAware
    {
        /// <summary>
        /// Cached result of the last Sync. It is false until Sync first finds this target owning a
        /// dial pad with a non-empty entry.
        /// </summary>
        private bool _isDialPad;

        public BlankCloudHubCallWell(ILogService logService, StaticWellItem callWellItem,
            ITaskFactory taskFactory)
            : base(logService, callWellItem, taskFactory)
        {
        }

        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            var result = CloudHubCallWellSyncResult.NoChange;
            // The well counts as a dial pad only when the dial pad belongs to this well's target
            // and something has been typed. An open but empty dial pad keeps the idle view.
            var isDialPad = cloudHubService.Storage.DialPadDevice == DeviceTarget &&
                            !string.IsNullOrEmpty(Underlying.CloudHubService.Storage.DialPadEntry);

            // Only a change of mode is reported, so repeated syncs in the same state return
            // NoChange and do not force a redraw.
            if (_isDialPad != isDialPad)
            {
                _isDialPad = isDialPad;
                result |= CloudHubCallWellSyncResult.InterfaceChanged;
            }

            return result;
        }

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int rowNumber)
        {
            if (_isDialPad)
            {
                // The dial tone item may be null. The label and Info2 below fall back to empty
                // values in that case.
                var callWellDialToneDialPadItem = cloudHubService.ButtonStore.GetTraderDialPadService()
                    .GetCallWellDialToneDialPadItem();

                var usbPacket = GenerateDialPadCallWellPacket(cloudHubService, rowNumber);

                // The label comes from the first appearance of the selected extension; with no
                // extension or no appearance the label is empty.
                var textContent = (callWellDialToneDialPadItem != null
                    ? ((IDialPadItem) callWellDialToneDialPadItem.DialPadButtonPad.SelectedExtension?.Appearances
                        .FirstOrDefault())?.ButtonLabel
                    : null) ?? "";
                // Labels longer than 15 characters are cut to 12, with trailing whitespace
                // trimmed, and then get "...". For example, a 17-character label becomes 12
                // characters plus "...", which is 15 in total.
                var str = textContent.Length > 15
                    ? textContent.Substring(0, 12).TrimEnd(Array.Empty<char>()) + "..."
                    : textContent;
                usbPacket.Label = str.GetBytes(15, true);
                // Info1 passes the transfer/conference text to GetDialPadProgress along with this
                // target.
                usbPacket.Info1 = cloudHubService.GetDialPadProgress(DeviceTarget, CONF_TRANSFER_CALLWELL_TEXT)
                    .GetBytes(20, true);
                // Info2 is an empty array when there is no dial tone item or no selected
                // extension.
                usbPacket.Info2 = callWellDialToneDialPadItem?.DialPadButtonPad.SelectedExtension?.ExtensionNumber
                    .GetBytes(12, true) ?? new byte[0];
                usbPacket.Info3 = DeviceTarget.ToShortString().GetBytes(12, true);
                usbPacket.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
                usbPacket.RightIcon = 40;

                return usbPacket;
            }

            // Outside dial pad mode the base packet is used. A simple packet has its label
            // replaced with the progress text built from the idle text below.
            var callWellPacket = base.ToCloudHubPacket(cloudHubService, rowNumber);

            if (callWellPacket is SimpleCallWellUsbPacket)
            {
                var usbPacket = (SimpleCallWellUsbPacket) callWellPacket;
                usbPacket.Label =
                    cloudHubService.GetDialPadProgress(DeviceTarget, GetIdleCallWellText(cloudHubService)).GetBytes(50, true);
                return usbPacket;
            }

            return callWellPacket;
        }

        public override bool IsBlank
        {
            get { return true; }
        }

        /// <summary>
        /// The left button does nothing on a blank well.
        /// </summary>
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            // Only the press edge acts. The matching release is ignored, so one physical press
            // deletes one character.
            if (!isPressed)
                return;
            if (_isDialPad)
            {
                // The delete is queued on the UI dispatcher, so it runs later on that thread and
                // not inside this button callback.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke((Action) (() =>
                {
                    var loggerHelper = _logService;
                    var loggers = Array.Empty<Loggers>();
                    loggerHelper.Kpi("Backspace key used on CloudHub.", loggers);
                    cloudHubService.DialPadDelete(DeviceTarget);
                }));
            }
        }

        protected override int VolumeStep
        {
            get { return 9; }
        }

        /// <summary>
        /// Idle text is special only while this target is preselected or owns the dial pad.
        /// Otherwise the base text is used.
        /// </summary>
        protected override string GetIdleCallWellText(ICloudHubService cloudHubService)
        {
            if (cloudHubService.Storage.PreSelectedDevice == DeviceTarget ||
                cloudHubService.Storage.DialPadDevice == DeviceTarget)
            {
                var texts = cloudHubService.ButtonStore.GetTraderDialPadService().GetCallWellDialToneDialPadItem();
                // With a line appearance selected, the text is the extension number plus the first
                // appearance's label, upper-cased. For example, extension 1234 with label "desk"
                // shows "1234 - DESK".
                if (texts != null && texts.DialPadButtonPad.IsALineAppearanceSelected)
                    return (texts.DialPadButtonPad.SelectedExtension.ExtensionNumber + " - " +
                            ((IDialPadItem) texts.DialPadButtonPad.SelectedExtension.Appearances.First()).ButtonLabel)
                        .ToUpper();

                // With no appearance selected, the text names the device: left handset, right
                // handset or microphone. Other targets fall through to the base text.
                if (DeviceTarget == AudioDeviceTarget.Left)
                    return "LEFT HANDSET AVAILABLE";
                
                if (DeviceTarget == AudioDeviceTarget.Right)
                    return "RIGHT HANDSET AVAILABLE";
                
                if (DeviceTarget == AudioDeviceTarget.Copy)
                    return "MICROPHONE AVAILABLE";
            }

            return base.GetIdleCallWellText(cloudHubService);
        }

        /// <summary>
        /// A blank well never claims a dial pad item.
        /// </summary>
        public override bool IsMatched(IDialPadItem item)
        {
            return false;
        }

        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // The right navigator becomes Send only in dial pad mode, so it follows the _isDialPad
            // value from the last Sync.
            var rightNavigator = _isDialPad
                ? (ICloudHubPageNavigator) CloudHubSendNavigator.Instance
                : CloudHubBlankNavigator.Instance;

            return new CloudHubPageNavigators(CloudHubHistoryNavigator.Instance, CloudHubBlankNavigator.Instance,
                rightNavigator);
        }

        /// <summary>
        /// A blank well has no call volume of its own, so the volume keys read and write the master
        /// volume. MaxVolume caps that value at 100.
        /// </summary>
        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            return cloudHubService.MasterVolumeController.MasterVolume;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            cloudHubService.MasterVolumeController.MasterVolume = volume;
            _logService.Kpi("Volume " + (increasing ? "Up" : "Down") + " key pressed in idle state on CloudHub",
                Array.Empty<Loggers>());
        }

        protected override int MaxVolume
        {
            get { return 100; }
        }

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            if (IsVolumeMode)
            {
                // In volume mode the release key only tries to leave volume mode. It does not
                // touch the preselect or the dial pad.
                cloudHubService.TryCancelCallWellVolumeMode(this, CancellationId);
            }
            else
            {
                // Both checks are independent. A target that is both preselected and owns the dial
                // pad gets both cleared.
                if (cloudHubService.Storage.PreSelectedDevice == DeviceTarget)
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                if (cloudHubService.Storage.DialPadDevice == DeviceTarget)
                    cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);
            }

            _logService.Kpi("Release key used in idle state on CloudHub.", Array.Empty<Loggers>());
        }
    }
}
