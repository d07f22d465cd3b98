/*
 * Wraps one cloud dial-tone appearance and its invoke mode into a connection request. The
 * constructor passes the invoke source, the appearance's C9RefNum and the target device to the
 * base class, and keeps the mode and the speed-dial, Cloudhub and recording flags. The strategy
 * type is fixed, and the two logging overrides supply the request details and the mode name.
 */
using System;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using Google.Protobuf;
using InvokeMode = C9CallTypes.CloudDialTone.Contracts.Connection.CloudDialToneInvokeMode;

namespace C9CallTypes.CloudDialTone.Connection
{
    /// <summary>
    /// Connection request for one cloud dial-tone appearance. It always uses the StartNewCdtCall
    /// strategy, whatever the InvokeMode.
    /// </summary>
    public class CdtActionRequest : ConnectionRequestBase,
        IConnectionRequest<ICdtExtensionAppearanceModel, InvokeMode, CdtActionResult>
    {
        /// <summary>
        /// The base call reads source.C9RefNum before any assignment, so a null source throws here.
        /// </summary>
        public CdtActionRequest(ICdtExtensionAppearanceModel source, InvokeMode invokeMode,
            AudioDeviceTarget? targetDevice, InvokeSource invokeSource, bool fromSpeedDial = false,
            bool fromCloudhub = false, bool? recordingOnDemand = null)
            : base(invokeSource, source.C9RefNum, targetDevice)
        {
            InvokeMode = invokeMode;
            Source = source;
            FromSpeedDial = fromSpeedDial;
            RecordingOnDemand = recordingOnDemand;
            FromCloudhub = fromCloudhub;
        }

        /// <summary>
        /// PostExecution does nothing, so any result handling has to go through this callback.
        /// </summary>
        public Action<CdtActionResult>? ExecuteResult { get; set; }
        public void PostExecution(CdtActionResult result)
        {
        }

        public string? RequestId { get; set; }
        /// <summary>
        /// This flag has no setter, so it is fixed at construction (false by default), unlike the
        /// other settable flags.
        /// </summary>
        public bool FromSpeedDial { get; }
        public bool FromCloudhub { get; set; }
        /// <summary>
        /// When this is null, the interpolation in the log text below leaves an empty value after
        /// the label.
        /// </summary>
        public bool? RecordingOnDemand { get; set; }
        public ICdtExtensionAppearanceModel Source { get; set; }
        public InvokeMode InvokeMode { get; set; }
        /// <summary>
        /// The strategy type is the same for every InvokeMode and every flag combination.
        /// </summary>
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneActionStrategy;

        protected override string GetRequestLogDetails()
        {
            // Null appearance fields appear as empty text, for example "FarendName: . ".
            var identfier = "CdtActionRequest - Extension Number: " + Source.GetExtensionNumber() + ". " +
                            $"Instance Id: {Source.AppearanceInstanceLabel}. Button Label: {Source.ButtonLabel}. " +
                            $"From Speed Dial: {FromSpeedDial}. " +
                            $"FarendName: {Source.FarendName}. FarendNumber: {Source.FarendNumber} . " +
                            $"RecordingOnDemand: {RecordingOnDemand} . FromCloudhub: {FromCloudhub}.";

            // Source.SpeedDial is read only for speed-dial requests, so the other requests never
            // touch it.
            if (FromSpeedDial)
            {
                identfier += $" Speed Dial - Button Label: {Source.SpeedDial.ButtonLabel}.";
            }

            return identfier;
        }

        protected override string LogInvokeMode()
        {
            // The enum member name is logged, such as "Barge" for the barge mode.
            return InvokeMode.ToString();
        }
    }
}
