/*
 * Turns remote-control call requests into cloud dial tone actions. When a request cannot be
 * served, it sends a reject message through the remote controller manager and logs a warning.
 * Start checks privacy first, then routes barge requests to Barge and all other requests to
 * StartNewCall, which picks an extension and dials the far-end number. Barge and Release both find
 * the target appearance by matching the request's far-end number against C9RefNum on registered
 * extensions. They then pass that appearance to the manager's RemoteInvoke in barge or end mode.
 */
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrariRia;
using DrariRia.Dto;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.DialPadState;
using DrameNix.Common.RemoteControl;
using Google.Protobuf;
using ReleaseCall = DrariRia.Dto.ReleaseCall;
namespace C9CallTypes.CloudDialTone.RemoteControl
{
    public sealed class CdtRemoteHandler : IDialToneRemoteHandler
    {
        private readonly ILogService _logger;

        private readonly ICdtManager _cdtManager;
        private readonly IRemoteControllerManager _remoteControllerManager;

        public CdtRemoteHandler(ICdtManager cdtManager, IRemoteControllerManager remoteControllerManager,
            ILogService logger)
        {
            _cdtManager = cdtManager;
            _remoteControllerManager = remoteControllerManager;
            _logger = logger;
        }

        /// <summary>
        /// Builds a reject that echoes the original request and its connection id. Only
        /// InitiateCall and ReleaseCall are recognized; any other message gets MessageUnknownType
        /// and no connection id.
        /// </summary>
        public static RejectMessage GetRejectMessage(IMessage callRequest,
            RejectionCode rejectionCode = RejectionCode.ConnectionUnavailableForInitiateCall,
            string? rejectionReason = null)
        {
            var reject = new RejectMessage()
            {
                RejectionCode = rejectionCode,
                RejectionReason = rejectionReason,
            };

            switch (callRequest)
            {
                case InitiateCall initiateCall:
                    reject.InitiateCall = initiateCall;
                    reject.ConnectionId = initiateCall.ConnectionId;
                    reject.MessageType = RejectionMessageType.Initiate;
                    break;
                case ReleaseCall releaseCall:
                    reject.ReleaseCall = releaseCall;
                    reject.ConnectionId = releaseCall.ConnectionId;
                    reject.MessageType = RejectionMessageType.Release;
                    break;
                default:
                    reject.MessageType = RejectionMessageType.MessageUnknownType;
                    break;
            }

            return reject;
        }

        public void Start(InitiateCall initiateCallRequest)
        {
            // A request that asks for privacy is refused when privacy is not enabled for the user,
            // while PrivacyOn false or absent passes through.
            if (initiateCallRequest.PrivacyOn != null)
            {
                if (initiateCallRequest.PrivacyOn.Value && !_cdtManager.PrivacyService.IsPrivacyEnabled)
                {
                    _remoteControllerManager.SendReject(GetRejectMessage(initiateCallRequest,
                        rejectionReason: "Privacy feature is not enabled."));
                    _logger.Warn("Request contains PrivacyOn = true but user is not enabled for privacy.");
                    return;
                }
            }

            // Barge is nullable, so only an explicit true routes to Barge, and null or false
            // starts a new call.
            if (initiateCallRequest.Barge == true)
            {
                Barge(initiateCallRequest);
                return;
            }

            StartNewCall(initiateCallRequest);
        }

        private void StartNewCall(InitiateCall initiateCallRequest)
        {
            var extNumber = initiateCallRequest.ConnectionId.DialTone.ExtensionNumber;
            // A null or empty extension number falls back to the default outbound registered
            // extension, so in that case the reject text can show an empty number.
            var extension = string.IsNullOrEmpty(extNumber)
                ? _cdtManager.GetDefaultOutboundRegisteredExtension()
                : _cdtManager.GetExtensionByNumber(extNumber);

            // An extension that is found but not registered is rejected the same way as a missing
            // one.
            if (extension == null || !extension.IsRegistered)
            {
                _remoteControllerManager.SendReject(GetRejectMessage(initiateCallRequest,
                    rejectionReason: $"Extension unavailable for extension number: {extNumber}"));
                _logger.Warn($"Extension unavailable for extension number: {extNumber}.");
                return;
            }

            _cdtManager.InvokeNumber(extension, initiateCallRequest.ConnectionId.DialTone.FarEndNumber,
                InvokeSource.Remote, privacy: initiateCallRequest.PrivacyOn,
                callRequest: initiateCallRequest);
        }

        private void Barge(InitiateCall initiateCallRequest)
        {
            // For a barge, the far-end number field holds the value compared with C9RefNum, and
            // the first match across registered extensions wins.
            var c9RefNum = initiateCallRequest.ConnectionId.DialTone.FarEndNumber;
            var appearance = _cdtManager.Extensions.Where(e => e.IsRegistered).SelectMany(e => e.Appearances)
                .FirstOrDefault(a => a.C9RefNum == c9RefNum);

            if (appearance == null)
            {
                _remoteControllerManager.SendReject(GetRejectMessage(initiateCallRequest,
                    rejectionReason: $"No Appearance found for C9RefNum: {c9RefNum}."));
                _logger.Warn($"No Appearance found for C9RefNum: {c9RefNum}.");
                return;
            }

            // Privacy is toggled only when the request states a value that differs from the
            // appearance's current Privacy. For example, PrivacyOn false on a private appearance
            // gives true, and PrivacyOn null gives false.
            var togglePrivacy = initiateCallRequest.PrivacyOn != null
                                && initiateCallRequest.PrivacyOn.Value != appearance.Privacy;

            _cdtManager.RemoteInvoke(appearance, CloudDialToneInvokeMode.Barge, initiateCallRequest, togglePrivacy);
        }

        public void Release(ReleaseCall releaseCallRequest)
        {
            var c9RefNum = releaseCallRequest.ConnectionId.DialTone.FarEndNumber;
            var appearance = _cdtManager.Extensions.Where(e => e.IsRegistered).SelectMany(e => e.Appearances)
                .FirstOrDefault(a => a.C9RefNum == c9RefNum);

            if (appearance == null)
            {
                var reject = GetRejectMessage(releaseCallRequest,
                    rejectionReason: $"No Appearance found for C9RefNum: {c9RefNum}.");
                _remoteControllerManager.SendReject(reject);
                _logger.Warn($"No Appearance found for C9RefNum: {c9RefNum}.");
                return;
            }

            // Release never asks for a privacy toggle.
            _cdtManager.RemoteInvoke(appearance, CloudDialToneInvokeMode.End, releaseCallRequest, false);
        }

        public void Reject()
        {
        }
    }
}
