/*
 * Carries the input for one ring-down connection change: the source button, the invoke mode, an
 * optional explicit device and a recording-on-demand flag. The source's C9RefNum becomes the
 * request key in the base. Once the strategy produces a result, PostExecution clears the audio
 * manager's ring-down hold flag.
 */
using C9CallTypes.RingDown.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System;


namespace C9CallTypes.RingDown.Connection
{

    public class RingDownConnectionRequest : ConnectionRequestBase, IConnectionRequest<IRingDownViewModel, RingDownInvokeMode, RingDownConnectionResult>
    {
        private readonly IAudioDeviceManager _audioDeviceManager;

        public RingDownConnectionRequest(InvokeSource invokeSource, IAudioDeviceManager audioDeviceManager, IRingDownViewModel source, RingDownInvokeMode invokeMode,
            MineTra.Contracts.AudioDeviceTarget? targetDevice, bool recordingOnDemand)
            : base(invokeSource, source.C9RefNum, targetDevice)
        {
            _audioDeviceManager = audioDeviceManager;
            Source = source;
            InvokeMode = invokeMode;
            RecordingOnDemand = recordingOnDemand;
        }

        public IRingDownViewModel Source { get; }
        public RingDownInvokeMode InvokeMode { get; }
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.Modal;
        /// <summary>
        /// Callback slot for the result. Nothing in this class invokes it.
        /// </summary>
        public Action<RingDownConnectionResult> ExecuteResult { get; set; }
        public bool RecordingOnDemand { get; set; }

        public void PostExecution(RingDownConnectionResult result)
        {
            // A null result leaves HoldRingDown untouched. Any non-null result clears it, whatever
            // its outcome.
            if (result != null)
                _audioDeviceManager.HoldRingDown = false;
        }

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }

        protected override string GetRequestLogDetails()
        {
            return $"RecordingOnDemand: {RecordingOnDemand}.";
        }
    }
}
