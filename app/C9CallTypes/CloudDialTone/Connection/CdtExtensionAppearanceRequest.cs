/*
 * Holds what is needed to place a call on an extension appearance: the number, extension,
 * preferred appearance, audio device and call options. RequestId also serves as C9RefNum, which is
 * the key used by CdtLaConnectionRequestRequest and by confirmations. Only Device raises a change
 * notification through BindableBase; the other properties are plain setters.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using Prism.Mvvm;
using System;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtExtensionAppearanceRequest : BindableBase, ICdtRequest, IConnectionUnderlying
    {
        private readonly ICdtManager _cdtManager;

        /// <summary>
        /// Chains with string.Empty so that a new id is always generated.
        /// </summary>
        public CdtExtensionAppearanceRequest(ICdtManager cdtManager)
            : this(string.Empty, cdtManager)
        {
        }

        /// <summary>
        /// A null or empty id gets "CDT_" plus a new Guid in "N" format, which is 32 hex digits
        /// without hyphens. Any other id is kept exactly as given, and the prefix is not added to
        /// it.
        /// </summary>
        public CdtExtensionAppearanceRequest(string id, ICdtManager cdtManager)
        {
            _cdtManager = cdtManager;
            if (string.IsNullOrEmpty(id))
            {
                RequestId = IdPrefix + Guid.NewGuid().ToString("N");
            }
            else
            {
                RequestId = id;
            }
        }

        public string VcName { get; set; }
        public ICdtExtensionViewModel Extension { get; set; }
        public ICdtExtensionAppearanceModel PreferredAppearance { get; set; }
        public string Number { get; set; }
        public string OriginalNumber { get; set; }
        public string PostDial { get; set; }
        public BoxOnInfo BoxOnInfo { get; set; } = null;
        private AudioDeviceTarget? _device;
        public AudioDeviceTarget? Device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }

        /// <summary>
        /// The DORBEDEX reference is the request id, so it keeps the "CDT_" prefix when generated.
        /// </summary>
        public string C9RefNum => RequestId;
        public CallType CallType => CallType.CloudDialTone;
        public ICdtSpeedDialViewModel SpeedDialInvokedFrom { get; set; }
        /// <summary>
        /// Always false for this request type.
        /// </summary>
        public bool GetIsReadyForCallWell() => false;

        public const string IdPrefix = "CDT_";

        public string RequestId { get; }
        public bool Privacy { get; set; }
        public bool? RecordingOnDemand { get; set; }
        public InitiateCall CtiInitiateCallRequest { get; set; }
    }
}
