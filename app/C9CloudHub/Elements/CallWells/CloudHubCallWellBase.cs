/*
 * Base for call wells drawn as one row of a hub display. Subclasses fill the label, info, icon and
 * colour fields in Sync, and ToCloudHubPacket turns them into a row packet. That packet is a blank
 * idle row when the call well is not ready, or a volume row while volume mode is on. Two timed
 * background jobs share the task factory. The first is a 2-second volume-mode timeout, started by
 * TryGetVolumePacketOnVolumeChanged and ended through the service's TryCancelCallWellVolumeMode
 * with a Guid, so only the newest timeout counts. The second is a 200 ms repeating volume step
 * while a volume button is held. Subclasses supply the step size, the maximum, volume get/set and
 * the press handlers.
 */
using System;
using System.Threading;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Navigators;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.CallWells
{
    /// <summary>
    /// Provides the base of call well bound in cloudHub.
    /// </summary>
    /// <typeparam name="T"> A model of CallWell. </typeparam>
    public abstract partial class CloudHubCallWellBase<T> : ICloudHubCallWell<T>, ICloudHubCallWell,
        ICloudHubCallWellCacheItem, ICloudHubNavigatorAware, ICloudHubVirtualScreenAware, ICloudHubReleasable
        where T : ICallWellItem
    {
        #region Constants

        protected const string IDLE_CALLWELL_TEXT = "SELECT A BUTTON OR DIAL NUMBER";
        protected const string CONF_TRANSFER_CALLWELL_TEXT = "SELECT A CALL, SPEED DIAL OR DIAL";
        protected const string MASTER_VOLUME = "Master Volume";

        #endregion

        #region Fields

        protected readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;

        protected string Label = string.Empty;
        protected string Info1 = string.Empty;
        protected string Info2 = string.Empty;
        protected string Info3 = string.Empty;
        protected bool IsVolumeMode;
        /// <summary>
        /// -1 differs from any real level, so after volume mode is reset the next reported volume
        /// always counts as a change and shows the volume row again.
        /// </summary>
        protected int Volume = -1;

        /// <summary>
        /// Identifies the current volume-mode period; it is replaced on every volume change and
        /// cleared when volume mode ends.
        /// </summary>
        protected Guid? CancellationId;
        protected CancellationTokenSource VolumeModeCancellationTokenSource;
        protected CancellationTokenSource UpdateVolumeCancellationTokenSource;
        protected Icon LeftIcon;
        protected Icon RightIcon;
        protected Color BackgroundColor = Color.GREEN;
        protected Color TextColor = Color.WHITE;
        #endregion

        #region Properties

        public virtual AudioDeviceTarget DeviceTarget => Underlying.DeviceTarget;

        public T Underlying { get; }

        public bool IsReady { get; protected set; }

        public bool IsMatched(ICallWellItem callWell)
        {
            // Matches by reference identity, not by equality, so two call wells match only when
            // they wrap the very same item instance.
            return ReferenceEquals(Underlying, callWell);
        }

        public bool IsMatched(ICloudHubCallWell callWell)
        {
            // The pattern always binds; the null check makes any call well that is not an
            // ICloudHubCallWell<T> fail, and the rest compare their wrapped items by reference.
            return (callWell as ICloudHubCallWell<T>) is var b && b != null && IsMatched(b.Underlying);
        }

        public object TryGetVolumePacketOnVolumeChanged(ICloudHubService cloudHubService, int volume, int rowNumber)
        {
            // An unchanged volume returns null, so the caller sends nothing and the running
            // timeout is not extended.
            if (volume != Volume)
            {
                Volume = volume;

                IsVolumeMode = true;

                // Cancels the previous timeout so each change restarts the full 2-second window;
                // for example, changes at 0 s and 1.5 s keep volume mode on until about 3.5 s.
                VolumeModeCancellationTokenSource?.Cancel();
                VolumeModeCancellationTokenSource?.Dispose();

                VolumeModeCancellationTokenSource = new CancellationTokenSource();
                // A fresh id per change; the timeout hands its captured id on, so
                // TryCancelVolumeMode can tell a stale timeout from the current one.
                CancellationId = Guid.NewGuid();
                var cancellationId = CancellationId;
                var localTokenSource = VolumeModeCancellationTokenSource;
                _taskFactory.StartNew(() =>
                {
                    if (!localTokenSource.IsCancellationRequested)
                        try
                        {
                            _taskFactory.Delay(TimeSpan.FromMilliseconds(2000), localTokenSource.Token).Wait();

                            // A timeout cancelled by a newer change or by TryCancelVolumeMode
                            // skips the callback.
                            if (!localTokenSource.IsCancellationRequested)
                                cloudHubService.TryCancelCallWellVolumeMode(this, cancellationId);
                        }
                        catch (Exception)
                        {
                            //ignored
                        }
                });

                return ToVolumeCloudHubPacket(cloudHubService, rowNumber);
            }

            return null;
        }

        protected object ToVolumeCloudHubPacket(ICloudHubService cloudHubService, int rowIndex)
        {
            // A volume of 0 shows the speaker-off icon and any higher level shows the speaker
            // icon; the level is cast straight to a byte.
            var vup = new VolumeUsbPacket
            {
                PageNumber = 1,
                Row = (byte)(rowIndex),
                Header = 6 | UsbPacketBytes.CommitBit,
                LeftIcon = (byte)(Volume > 0 ? Icon.SPEAKER_1 : Icon.SPEAKER_OFF),
                RightIcon = (byte)Icon.HEADPHONE,
                Type = 0,
                VolumeLevel = (byte)Volume
            };
                   

            // A blank call well always shows the fixed master-volume label on gray, while a live
            // one shows its own label on green; both use Info1 as the second line.
            if (IsBlank)
            {
                vup.Label = MASTER_VOLUME.GetBytes(Constants.VOLUME_LABEL_MAX_CHARS, true); //Always Master Volume text
                vup.Info = Info1.GetBytes(Constants.VOLUME_INFO_MAX_CHARS, true); //Device Target                     
                vup.TextColor = Colors[Color.WHITE];
                vup.BackgroundColor = Colors[Color.GRAY];
            }
            else
            {
                //This case go to Volume mode. 
                vup.Label = Label.GetBytes(Constants.VOLUME_LABEL_MAX_CHARS, true);
                vup.Info = Info1.GetBytes(Constants.VOLUME_INFO_MAX_CHARS, true); //Device Target                     
                vup.TextColor = Colors[Color.WHITE];
                vup.BackgroundColor = Colors[Color.GREEN];
            }

            return vup;
        }

        public bool TryCancelVolumeMode(Guid? cancellationId)
        {
            // A null id ends volume mode unconditionally; a non-null id ends it only if it equals
            // the current period's id. For example, a timeout carrying id A after a newer change
            // set id B returns false, and volume mode stays on.
            if (cancellationId != null && CancellationId == cancellationId || cancellationId == null)
            {
                Volume = -1;
                IsVolumeMode = false;
                CancellationId = null;
                VolumeModeCancellationTokenSource?.Cancel();
                VolumeModeCancellationTokenSource?.Dispose();
                VolumeModeCancellationTokenSource = null;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any running ramp is cancelled first, so pressing again or pressing the other direction
        /// never leaves two ramps running.
        /// </summary>
        public void StartChangingVolume(ICloudHubService cloudHubService, bool increasing)
        {
            UpdateVolumeCancellationTokenSource?.Cancel();
            UpdateVolumeCancellationTokenSource?.Dispose();
            UpdateVolumeCancellationTokenSource = null;

            // When the subclass forbids volume changes, the call only stops the previous ramp.
            if (!CanChangeVolume())
                return;

            //Will trigger the operator volume up/down every 200 ms until receiving release button or boundary
            UpdateVolumeCancellationTokenSource = new CancellationTokenSource();
            var localTokenSource = UpdateVolumeCancellationTokenSource;
            _taskFactory.StartNew(() =>
                {
                    // Each pass changes the volume before waiting, so the first step happens at
                    // once on press. The loop ends when a step reaches the boundary or when
                    // StopChangingVolume cancels the source.
                    while (!localTokenSource.IsCancellationRequested)
                        try
                        {
                            if (increasing && !IncreaseCallWellVolume(cloudHubService))
                                break;
                            if (!increasing && !DecreaseCallWellVolume(cloudHubService))
                                break;
                            _taskFactory.Delay(TimeSpan.FromMilliseconds(200), localTokenSource.Token).Wait();
                        }
                        catch (Exception)
                        {
                            //ignored
                        }
                }
            );
        }

        public void StopChangingVolume(ICloudHubService cloudHubService)
        {
            UpdateVolumeCancellationTokenSource?.Cancel();
            UpdateVolumeCancellationTokenSource?.Dispose();
            UpdateVolumeCancellationTokenSource = null;
        }

        public virtual bool IsBlank => false;

        public object GetUnderlying() => Underlying;

        #endregion

        #region Constructors

        protected CloudHubCallWellBase(ILogService logService, T callWellItem, ITaskFactory taskFactory)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            Underlying = callWellItem;
        }

        #endregion

        #region Logics

        public abstract CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService);

        public virtual object ToCloudHubPacket(ICloudHubService cloudHubService, int rowNumber)
        {

            // Readiness is checked before volume mode, so a call well that is not ready shows the
            // idle row even while volume mode is on.
            if (!IsReady)
                return GenerateBlankCallWellPacket(cloudHubService, rowNumber);

            if (IsVolumeMode)
                return ToVolumeCloudHubPacket(cloudHubService, rowNumber);

            return new RowUsbPacket(rowNumber)
            {
                LeftIcon = (byte)LeftIcon,
                RightIcon = (byte)RightIcon,
                BackgroundColor = Colors[BackgroundColor],
                TextColor = Colors[TextColor],
                Label = Label.GetBytes(Constants.CALLWELL_LABEL_MAX_CHARS, true),
                Info1 = Info1.GetBytes(Constants.CALLWELL_INFO1_MAX_CHARS, true),
                Info2 = Info2.GetBytes(Constants.CALLWELL_INFO2_MAX_CHARS, true),
                Info3 = Info3.GetBytes(Constants.CALLWELL_INFO3_MAX_CHARS)
            };
        }

        public abstract void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed);

        public abstract void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed);

        public abstract void ReleaseButtonPress(ICloudHubService cloudHubService);

        public abstract bool IsMatched(IDialPadItem item);

        #endregion

        #region Private

        protected SimpleCallWellUsbPacket GenerateBlankCallWellPacket(ICloudHubService cloudHubService, int rowNumber)
        {
            // Gray row with white text showing the fixed idle prompt.
            return new SimpleCallWellUsbPacket(rowNumber, IDLE_CALLWELL_TEXT)
            {
                BackgroundColor = Colors[Color.GRAY],
                TextColor = Colors[Color.WHITE]
            };
        }

        protected RowUsbPacket GenerateDialPadCallWellPacket(ICloudHubService cloudHubService, int rowNumber)
        {
            return new RowUsbPacket(rowNumber)
            {
                BackgroundColor = Colors[Color.GRAY],
                TextColor = Colors[Color.WHITE],
            };
        }

        protected virtual string GetIdleCallWellText(ICloudHubService cloudHubService)
        {
            return IDLE_CALLWELL_TEXT;
        }

        /// <summary>
        /// Clamps at MaxVolume and reports false once it is reached, which ends the ramp. For
        /// example, with a step of 3 and a maximum of 30, the levels 28 → 31 become 30, 30 is set,
        /// and the method returns false.
        /// </summary>
        private bool IncreaseCallWellVolume(ICloudHubService cloudHubService)
        {
            var volume = GetVolume(cloudHubService);
            volume += VolumeStep;

            volume = Math.Min(MaxVolume, volume);

            SetVolume(cloudHubService, volume, true);

            if (volume == MaxVolume)
                return false;

            return true;
        }

        /// <summary>
        /// Clamps at zero and reports false there. For example, with a step of 3, the levels 2 → -1
        /// become 0, 0 is set, and the ramp stops.
        /// </summary>
        private bool DecreaseCallWellVolume(ICloudHubService cloudHubService)
        {
            var volume = GetVolume(cloudHubService);
            volume -= VolumeStep;

            volume = Math.Max(0, volume);

            SetVolume(cloudHubService, volume, false);

            if (volume == 0)
                return false;

            return true;
        }

        #endregion

        #region Volume Control Abstract

        protected abstract int VolumeStep { get; }

        protected abstract int MaxVolume { get; }

        protected abstract int GetVolume(ICloudHubService cloudHubService);

        protected abstract void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing);

        /// <summary>
        /// Allows volume changes by default; subclasses override this to block the ramp for some
        /// states.
        /// </summary>
        protected virtual bool CanChangeVolume() => true;

        #endregion

        #region ICloudHubNavigatorAware

        /// <summary>
        /// Call wells always target the second display.
        /// </summary>
        public VirtualDevice TargetScreen => VirtualDevice.DisplayTwo;

        public abstract ICloudHubPageNavigators GenerateNavigators();

        #endregion

        /// <summary>
        /// An unusable device shows Offline whatever else holds. Otherwise the LED is Highlighted
        /// when this call well's device target is either the preselected device or the dial pad
        /// device, and Idle in all other cases.
        /// </summary>
        public virtual ICloudHubLed ToCloudHubLed(DeviceUsableMode mode, ICloudHubStorage storage)
        {
            var led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Idle];

            if (mode != DeviceUsableMode.Usable)
            {
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Offline];
                return led;
            }

            if (storage.PreSelectedDevice == DeviceTarget || storage.DialPadDevice == DeviceTarget)
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Highlighted];

            return led;
        }

        public virtual bool AllowGetDialPadDevice => false;
    }
}
