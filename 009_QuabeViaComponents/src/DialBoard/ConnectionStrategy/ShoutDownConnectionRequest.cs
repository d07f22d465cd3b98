/*
 * Carries one shout-down invocation to ShoutDownConnectionStrategy: the source view model, a
 * composite invoke mode, an optional target device, and whether release is momentary. It is built
 * on DeviceOverrideConnectionRequestBase, which also receives the audio device that was selected.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using System;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.ShoutDown.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class ShoutDownConnectionRequest : DeviceOverrideConnectionRequestBase, IConnectionRequest<IShoutDownViewModel, CompositeInvokeMode, ShoutDownConnectionResult>
    {
        #region Constructor

        /// <summary>
        /// The source must not be null, because its C9RefNum is read in the base call.
        /// IsMomentaryRelease is true when the caller omits it.
        /// </summary>
        public ShoutDownConnectionRequest(InvokeSource invokeSource, IShoutDownViewModel source, CompositeInvokeMode invokeMode, AudioDeviceTarget? targetDevice, AudioDeviceAvailable audioDeviceSelected, bool isMomentaryRelease = true) : base(invokeSource, source.C9RefNum, targetDevice, audioDeviceSelected)
        {
            Source = source;
            InvokeMode = invokeMode;
            IsMomentaryRelease = isMomentaryRelease;
        }

        #endregion

        #region Properties

        public IShoutDownViewModel Source { get; }

        public CompositeInvokeMode InvokeMode { get; }

        public bool IsMomentaryRelease { get; }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.ShoutDown;

        /// <summary>
        /// A settable callback that receives the result; this class never calls it.
        /// </summary>
        public Action<ShoutDownConnectionResult> ExecuteResult { get; set; }
        
        #endregion
        
        #region ILogInfo

        /// <summary>
        /// Explicitly implemented, so it can be called only through
        /// IConnectionRequest&lt;ShoutDownConnectionResult&gt;. Its body does nothing.
        /// </summary>
        void IConnectionRequest<ShoutDownConnectionResult>.PostExecution(ShoutDownConnectionResult result)
        {
            
        }

        /// <summary>
        /// Adds no request-specific detail to the log.
        /// </summary>
        protected override string GetRequestLogDetails() => string.Empty;

        protected override string LogInvokeMode() => InvokeMode.ToString();

        #endregion
    }
}
