/*
 * Base for one CloudHub call well row: it turns an underlying call well item into USB packets and
 * runs two timed background tasks for volume. ToCloudHubPacket returns a blank packet while not
 * ready, a volume packet while in volume mode, and otherwise a row packet built from the protected
 * icon, colour and text fields that subclasses fill in. A volume change enters volume mode and
 * starts a 2-second timer that asks the service to leave it again. Each timer is tagged with a
 * Guid, so only the most recent one can end the mode. StartChangingVolume steps the level every
 * 200 ms through the subclass's GetVolume and SetVolume until it reaches a limit or
 * StopChangingVolume is called.
 */
using System;
using System.Threading;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    public abstract class CloudHubCallWellBase<T> : ICloudHubCallWell<T>
        where T : ICallWellItem
    {
        protected const string IDLE_CALLWELL_TEXT = "SELECT A BUTTON OR DIAL NUMBER";
        protected const string CONF_TRANSFER_CALLWELL_TEXT = "SELECT A CALL, SPEED DIAL OR DIAL";
        protected const string MASTER_VOLUME = "Master Volume";
        protected readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;

        /// <summary>
        /// Set by TryGetVolumePacketOnVolumeChanged and cleared by TryCancelVolumeMode. While it is
        /// true, ToCloudHubPacket sends the volume layout instead of the normal row.
        /// </summary>
        protected bool IsVolumeMode;

        /// <summary>
        /// Identifies the latest volume-mode timer. TryCancelVolumeMode compares against it, so a
        /// timer superseded by a newer change cannot end volume mode.
        /// </summary>
        protected Guid? CancellationId;
        /// <summary>
        /// Controls the 2-second volume-mode timer and is replaced on every volume change.
        /// </summary>
        protected CancellationTokenSource VolumeModeCancellationTokenSource;
        /// <summary>
        /// Controls the repeating step loop started by StartChangingVolume. It is null whenever no
        /// loop runs.
        /// </summary>
        protected CancellationTokenSource UpdateVolumeCancellationTokenSource;
        protected abstract int VolumeStep { get; }
        protected CloudHubSettings.Icon LeftIcon;
        protected CloudHubSettings.Icon RightIcon;
        protected String Label = String.Empty;
        protected string Info1 = String.Empty;
        protected string Info2 = String.Empty;
        protected string Info3 = String.Empty;

        /// <summary>
        /// The value -1 means no level has been shown. It is reset to -1 on cancel, so the next
        /// reported level counts as a change even if it equals the old one.
        /// </summary>
        protected int Volume = -1;
        protected CloudHubSettings.Color BackgroundColor = CloudHubSettings.Color.BLUE;
        protected CloudHubSettings.Color TextColor = CloudHubSettings.Color.WHITE;

        protected CloudHubCallWellBase(ILogService logService, T callWellItem, ITaskFactory taskFactory)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            Underlying = callWellItem;
        }

        public virtual object ToCloudHubPacket(ICloudHubService cloudHubService, int rowNumber)
        {
            // Readiness is checked before volume mode, so a call well that is not ready shows the
            // blank packet even during a volume change.
            if (!IsReady)
                return GenerateBlankCallWellPacket(cloudHubService, rowNumber);

            if (IsVolumeMode)
                return ToVolumeCloudHubPacket(cloudHubService, rowNumber);

            // GetBytes is given a fixed width for each slot: 15 for the label, 20 for Info1 and 12
            // each for Info2 and Info3.
            return new RowUsbPacket(rowNumber)
            {
                LeftIcon = (byte)LeftIcon,
                RightIcon = (byte)RightIcon,
                BackgroundColor = CloudHubSettings.Colors[BackgroundColor],
                TextColor = CloudHubSettings.Colors[TextColor],
                Label = Label.GetBytes(15),
                Info1 = Info1.GetBytes(20),
                Info2 = Info2.GetBytes(12),
                Info3 = Info3.GetBytes(12),
            };
        }

        public virtual AudioDeviceTarget DeviceTarget => Underlying.DeviceTarget;
        public T Underlying { get; }
        public bool IsReady { get; protected set; }
        public bool IsMatched(ICallWellItem callWell)
        {
            // The operator here compares references, so a different item with equal content does
            // not match.
            return (Underlying == callWell);
        }

        public bool IsMatched(ICloudHubCallWell callWell)
        {
            // A call well wrapping a different item type fails the cast and never matches.
            ICloudHubCallWell<T> other = callWell as ICloudHubCallWell<T>;

            return (other != null) && IsMatched(other.Underlying);
        }

        public object TryGetVolumePacketOnVolumeChanged(ICloudHubService cloudHubService, int volume, int rowNumber)
        {
            // Only a changed level does anything. Reporting the same level again returns null, so
            // there is nothing to send.
            if (volume != Volume)
            {
                Volume = volume;
                IsVolumeMode = true;

                // Cancelling the previous timer restarts the 2-second window on every change.
                VolumeModeCancellationTokenSource?.Cancel();
                VolumeModeCancellationTokenSource?.Dispose();
                VolumeModeCancellationTokenSource = new CancellationTokenSource();

                CancellationId = Guid.NewGuid();
                // The task captures these locals rather than the fields, because a later change
                // replaces the fields while this task is still waiting.
                var cancellationId = CancellationId;
                var localTokenSource = VolumeModeCancellationTokenSource;
                _taskFactory.StartNew(() =>
                {
                    if (!localTokenSource.IsCancellationRequested)
                    {
                        try
                        {
                            // Wait throws when the token is cancelled during the delay. The empty
                            // catch swallows that, so a superseded timer ends quietly.
                            _taskFactory.Delay(TimeSpan.FromMilliseconds(2000), localTokenSource.Token)
                                                          .Wait();
                            if (!localTokenSource.IsCancellationRequested)
                                cloudHubService.TryCancelCallWellVolumeMode(this, cancellationId);
                        }
                        catch (Exception)
                        {
                        }
                    }
                });

                return ToVolumeCloudHubPacket(cloudHubService, rowNumber);
            }

            return null;
        }

        protected object ToVolumeCloudHubPacket(ICloudHubService cloudHubService, int rowIndex)
        {
            VolumeUsbPacket request = new VolumeUsbPacket
            {
                Header = 0x06,
                PageNumber = 0x01,
                Row = (byte)rowIndex
            };

            // This sets the high bit of 0x06, giving 0x86.
            request.Header = (byte)(request.Header | 0x80);

            //Enable for left and right Key
            request.LeftIcon = (byte)(Volume > 0 ? 0x31 : 0x29);
            request.RightIcon = (byte)0x2A;

            //Volume
            request.Type = 0x00;
            request.VolumeLevel = (byte)Volume;

            // A blank call well shows the fixed master-volume label on gray. Every other call well
            // shows its own label on blue.
            if (this is BlankCloudHubCallWell)
            {
                //Label  
                request.Label = MASTER_VOLUME.GetBytes(36);
                request.Info = Info1.GetBytes(25);
                request.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
                request.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.GRAY];
            }
            else
            {
                request.Label = Label.GetBytes(36);
                request.Info = Info1.GetBytes(25);
                request.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
                request.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLUE];                
            }

            return request;
        }

        public bool TryCancelVolumeMode(Guid? cancellationId)
        {
            // Because && binds tighter than ||, a null id always cancels, and a non-null id
            // cancels only when it equals the current CancellationId.
            if (cancellationId != null && cancellationId == CancellationId || cancellationId == null)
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

        public void StartChangingVolume(ICloudHubService cloudHubService, bool increasing)
        {
            // Any running loop is stopped first, so two step loops never run at once.
            UpdateVolumeCancellationTokenSource?.Cancel();
            UpdateVolumeCancellationTokenSource?.Dispose();
            UpdateVolumeCancellationTokenSource = null;
            // When CanChangeVolume is false, the field is left null, so a later Cancel on it
            // does nothing.
            if (CanChangeVolume())
            {
                UpdateVolumeCancellationTokenSource = new CancellationTokenSource();
                var localTokenSource = UpdateVolumeCancellationTokenSource;
                _taskFactory.StartNew(() =>
                {
                    // The loop ends on cancellation, or through break once a step reaches 0 or
                    // MaxVolume.
                    while (!localTokenSource.IsCancellationRequested)
                    {
                        try
                        {
                            if (increasing)
                            {
                                if (!IncreaseCallWellVolume(cloudHubService))
                                    break;
                            }
                            else
                            {
                                if (!DecreaseCallWellVolume(cloudHubService))
                                    break;
                            }

                            _taskFactory.Delay(TimeSpan.FromMilliseconds(200), localTokenSource.Token)
                                .Wait();
                        }
                        catch (Exception)
                        {
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Stops the step loop. Volume mode itself is left to its own timer.
        /// </summary>
        public void StopChangingVolume(ICloudHubService cloudHubService)
        {
            UpdateVolumeCancellationTokenSource?.Cancel();
            UpdateVolumeCancellationTokenSource?.Dispose();
            UpdateVolumeCancellationTokenSource = null;
        }

        public abstract bool IsMatched(IDialPadItem item);
        public virtual bool IsBlank => false;
        public abstract CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService);
        public abstract void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed);
        public abstract void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed);
        public abstract void ReleaseButtonPress(ICloudHubService cloudHubService);

        public abstract ICloudHubPageNavigators GenerateNavigators();
        public object GetUnderlying()
        {
            return Underlying;
        }

        protected virtual bool CanChangeVolume()
        {
            return true;
        }


        /// <summary>
        /// Every call well targets the left screen.
        /// </summary>
        public VirtualDevice TargetScreen => VirtualDevice.LEFT;

        protected SimpleCallWellUsbPacket GenerateBlankCallWellPacket(
            ICloudHubService cloudHubService,
            int rowNumber)
        {
            // Shows the idle prompt in white on gray, with no icons or info text.
            return new SimpleCallWellUsbPacket(rowNumber, IDLE_CALLWELL_TEXT)
            {
                BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.GRAY],
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
            };
        }

        /// <summary>
        /// Returns a row packet with only the gray and white colours set, leaving label and info
        /// empty.
        /// </summary>
        protected RowUsbPacket GenerateDialPadCallWellPacket(
            ICloudHubService cloudHubService,
            int rowNumber)
        {
            return new RowUsbPacket(rowNumber)
            {
                BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.GRAY],
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
            };
        }

        protected virtual string GetIdleCallWellText(ICloudHubService cloudHubService)
        {
            return IDLE_CALLWELL_TEXT;
        }

        /// <summary>
        /// Example with step 3 and maximum 30: previous 28 gives 31, which is clamped to 30. That
        /// value is set, then false is returned so the loop stops at the top.
        /// </summary>
        private bool IncreaseCallWellVolume(
                        ICloudHubService cloudHubService)
        {
            var previousVolume = GetVolume(cloudHubService);
            int volume = previousVolume + VolumeStep;
            volume = Math.Min(MaxVolume, volume);
            SetVolume(cloudHubService, volume, true);
            if (volume == MaxVolume)
                return false;

            return true;
        }

        /// <summary>
        /// Example with step 3: previous 2 gives -1, which is clamped to 0. That value is set, then
        /// false is returned so the loop stops.
        /// </summary>
        private bool DecreaseCallWellVolume(
            ICloudHubService cloudHubService)
        {
            var previousVolume = GetVolume(cloudHubService);
            int volume = previousVolume - VolumeStep;
            volume = Math.Max(0, volume);

            SetVolume(cloudHubService, volume, false);
            if (volume == 0)
                return false;

            return true;
        }
        protected abstract int GetVolume(ICloudHubService cloudHubService);
        protected abstract void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing);
        protected abstract int MaxVolume { get; }

    }
}
