/*
 * Turns remote initiate and release requests into actions on CDT extensions and appearances
 * through the CDT manager. Any request that cannot be served is answered with a reject message
 * sent through the remote controller manager. Start checks the privacy request first, then either
 * barges into an existing appearance or places a new outbound call on an extension. Barge and
 * Release both find their target appearance by matching the request's far-end number against
 * C9RefNum, searching registered extensions only. Each rejection is also logged as a warning, and
 * the method returns without invoking anything.
 */
using System.Linq;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Services;
using DrameNix.Common.RemoteControl;
using QuabeVia.Components.Cdt;
using Google.Protobuf;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.RemoteControl.RemoteControlStrategies
{
    public sealed class CdtRemoteHandler : IDialToneRemoteHandler
    {
        private readonly ILogService _logger;
        private readonly ICdtManager _cdtManager;
        private readonly IRemoteControllerManager _remoteControllerManager;

        public CdtRemoteHandler(ICdtManager cdtManager, IRemoteControllerManager remoteControllerManager, ILogService logger)
        {
            _cdtManager = cdtManager;
            _remoteControllerManager = remoteControllerManager;
            _logger = logger;
        }

        /// <summary>
        /// Builds the reject payload for the remote side. An InitiateCall or ReleaseCall request is
        /// embedded together with its ConnectionId, so the receiver can tell which request failed.
        /// Any other message type gets only the code, the reason and the Default message type, with
        /// no ConnectionId. The code defaults to Error and the reason to null.
        /// </summary>
        internal static RejectMessage GetRejectMessage(IMessage callRequest, RejectionCode rejectionCode = RejectionCode.Error, string rejectionReason = null)
        {
            var rejectMessage = new RejectMessage
            {
                RejectionCode = rejectionCode,
                RejectionReason = rejectionReason,
            };
            switch (callRequest)
            {
                case InitiateCall initiateCallRequest:
                    rejectMessage.InitiateCall = initiateCallRequest;
                    rejectMessage.ConnectionId = initiateCallRequest.ConnectionId;
                    rejectMessage.MessageType = RejectionMessageType.Initiate;
                    break;
                case ReleaseCall releaseCall:
                    rejectMessage.ReleaseCall = releaseCall;
                    rejectMessage.ConnectionId = releaseCall.ConnectionId;
                    rejectMessage.MessageType = RejectionMessageType.Release;
                    break;
                default:
                    rejectMessage.MessageType = RejectionMessageType.Default;
                    break;
            }

            return rejectMessage;
        }

        public void Start(InitiateCall initiateCallRequest)
        {
            // A request that asks for privacy (PrivacyOn true) is refused while the privacy
            // service reports privacy as disabled. A null or false PrivacyOn passes this check
            // whatever the privacy setting is.
            if (initiateCallRequest.PrivacyOn.HasValue && initiateCallRequest.PrivacyOn.Value &&
                !_cdtManager.PrivacyService.IsPrivacyEnabled)
            {
                _remoteControllerManager.SendReject(GetRejectMessage(initiateCallRequest, RejectionCode.Error,
                    "Privacy feature is not enabled."));
                _logger.Warn("Request contains PrivacyOn = true but user is not enabled for privacy.");
                return;
            }

            // Barge is nullable here, so only an explicit true takes the barge path; null and
            // false both start a new call.
            if (initiateCallRequest.Barge == true)
            {
                Barge(initiateCallRequest);
                return;
            }

            StartNewCall(initiateCallRequest);
        }

        private void StartNewCall(InitiateCall initiateCallRequest)
        {
            var extensionNumber = initiateCallRequest.ConnectionId.DialTone.ExtensionNumber;
            // A null or empty extension number falls back to the manager's default outbound
            // registered extension; any other value is looked up by number.
            var extension = !string.IsNullOrEmpty(extensionNumber)
                ? _cdtManager.GetExtensionByNumber(extensionNumber)
                : _cdtManager.GetDefaultOutboundRegisteredExtension();
            // A missing extension and an unregistered one are both rejected. When the default
            // extension was used, extensionNumber is empty, so the reason text ends right after
            // the colon.
            if (extension == null || !extension.IsRegistered)
            {
                _remoteControllerManager.SendReject(GetRejectMessage(initiateCallRequest, RejectionCode.Error,
                    "Extension unavailable for extension number: " + extensionNumber));
                _logger.Warn("Extension unavailable for extension number: " + extensionNumber + ".");
                return;
            }

            // Dials the request's far-end number on the chosen extension, marked as
            // remote-originated. PrivacyOn is forwarded as it is, possibly null, along with the
            // original request.
            _cdtManager.InvokeNumber(extension,
                farEnd: initiateCallRequest.ConnectionId.DialTone.FarEndNumber,
                invokeSource: InvokeSource.Remote,
                privacy: initiateCallRequest.PrivacyOn,
                audioDeviceTargetOverride: null,
                requestMessage: initiateCallRequest);
        }

        private void Barge(InitiateCall initiateCallRequest)
        {
            // For a barge, the request's FarEndNumber field carries the C9RefNum of the appearance
            // to join, not a number to dial.
            var c9Ref = initiateCallRequest.ConnectionId.DialTone.FarEndNumber;
            // Searches only appearances on registered extensions; if several carry the same
            // C9RefNum, the first one found wins.
            var appearance = _cdtManager.Extensions.Where(e => e.IsRegistered).SelectMany(e => e.Appearances)
                .FirstOrDefault(a => a.C9RefNum == c9Ref);
            if (appearance == null)
            {
                _remoteControllerManager.SendReject(GetRejectMessage(initiateCallRequest, RejectionCode.Error,
                    "No Appearance found for C9RefNum: " + c9Ref + "."));
                _logger.Warn("No Appearance found for C9RefNum: " + c9Ref + ".");
                return;
            }

            // The last argument is true only when the request sets PrivacyOn and it differs from
            // the appearance's current privacy. For example, PrivacyOn true on an appearance with
            // Privacy false gives true, while a null PrivacyOn gives false.
            _cdtManager.RemoteInvoke(appearance, CloudDialToneInvokeMode.Insert, initiateCallRequest, initiateCallRequest.PrivacyOn.HasValue && initiateCallRequest.PrivacyOn != appearance.Privacy);
        }

        public void Release(ReleaseCall releaseCallRequest)
        {
            // As in Barge, the request's FarEndNumber is read as the C9RefNum of the appearance to
            // release.
            var c9Ref = releaseCallRequest.ConnectionId.DialTone.FarEndNumber;
            var appearance = _cdtManager.Extensions.Where(e => e.IsRegistered).SelectMany(e => e.Appearances)
                .FirstOrDefault(a => a.C9RefNum == c9Ref);
            if (appearance == null)
            {
                var rejectMessage = GetRejectMessage(releaseCallRequest, RejectionCode.Error,
                    "No Appearance found for C9RefNum: " + c9Ref + ".");
                _remoteControllerManager.SendReject(rejectMessage);
                _logger.Warn("No Appearance found for C9RefNum: " + c9Ref + ".");
                return;
            }

            // Hands the found appearance to the manager in Remove mode, passing the release
            // request with it.
            _cdtManager.RemoteInvoke(appearance, CloudDialToneInvokeMode.Remove, releaseCallRequest);
        }
        
        public void Reject()
        {
        }
    }
}
