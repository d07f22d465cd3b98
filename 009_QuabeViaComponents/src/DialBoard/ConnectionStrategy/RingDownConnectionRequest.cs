/*
 * Carries one ring-down invocation to RingDownConnectionStrategy: the source view model, the
 * invoke mode, an optional target device and the recording-on-demand flag. The base request
 * receives the invoke source, the source's C9RefNum and the target device. After execution,
 * PostExecution clears the audio device manager's HoldRingDown flag whenever a result is returned.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using System;
using C9CallTypes.RingDown.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class RingDownConnectionRequest : ConnectionRequestBase, IConnectionRequest<IRingDownViewModel, RingDownInvokeMode, RingDownConnectionResult>
    {
        #region Fields

        private readonly IAudioDeviceManager _audioDeviceManager;

        #endregion

        #region Constructor

        /// <summary>
        /// The source must not be null, because its C9RefNum is read in the base constructor call
        /// before this body runs.
        /// </summary>
        public RingDownConnectionRequest(InvokeSource invokeSource, IAudioDeviceManager audioDeviceManager, IRingDownViewModel source, RingDownInvokeMode invokeMode, AudioDeviceTarget? targetDevice, bool recordingOnDemand)
            : base(invokeSource, source.C9RefNum, targetDevice)
        {
            _audioDeviceManager = audioDeviceManager;

            Source = source;
            InvokeMode = invokeMode;
            RecordingOnDemand = recordingOnDemand;
        }

        #endregion

        #region Properties

        public IRingDownViewModel Source { get; }

        public RingDownInvokeMode InvokeMode { get; }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.RingDown;

        /// <summary>
        /// A settable callback that receives the result; nothing in this class calls it.
        /// </summary>
        public Action<RingDownConnectionResult> ExecuteResult { get; set; }

        public bool RecordingOnDemand { get; set; }

        #endregion

        #region Public Interface

        /// <summary>
        /// A null result leaves HoldRingDown unchanged. Any non-null result clears the flag,
        /// whatever its Outcome.
        /// </summary>
        public void PostExecution(RingDownConnectionResult result)
        {
            if (result != null)
            {
                _audioDeviceManager.HoldRingDown = false;
            }
        }

        #endregion
        

        #region ILogInfo

        /// <summary>
        /// Uses the default bool formatting, so a request with the flag set logs
        /// "RecordingOnDemand: True.".
        /// </summary>
        protected override string GetRequestLogDetails() => $"RecordingOnDemand: {RecordingOnDemand}.";

        protected override string LogInvokeMode() => InvokeMode.ToString();

        #endregion ILogInfo
    }
}
