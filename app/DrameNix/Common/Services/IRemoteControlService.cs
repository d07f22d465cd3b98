/*
 * Contract for the remote control link. It exposes the connection state and is driven by login,
 * soft login and logoff calls. It sends generic messages, rejections, call statuses and active
 * statuses, and it starts and releases calls by reference number.
 */
using DrariRia.Dto;
using MineTra.Contracts;
using C9RemoteContracts.Model;
using ConnectionState = C9RemoteContracts.Model.ConnectionState;
using DrameNix.Common.DialPadState;
using ReleaseCall = DrariRia.Dto.ReleaseCall;
using DrameNix.Common.Components.Gateway;

namespace DrameNix.Common.Services
{
    public interface IRemoteControlService
    {
        ConnectionState State { get; }

        void OnLoginCompleted(IButtonStore buttonStore, IGatewayService gatewayService);
        void OnLogOff();
        void SoftLogin();

        void SendMessage<T>(T message) where T : class;
        /// <summary>
        /// Only the rejection code and message type are required. The reference, far-end number and
        /// originating request all default to null.
        /// </summary>
        void SendReject(
            RejectionCode code,
            RejectionMessageType messageType,
            string c9refNum = null,
            string farendNumber = null,
            InitiateCall initiateCallRequest = null,
            ReleaseCall releaseCallRequest = null);
        void SendStatus(CallStatus status);
        void SendActiveStatus(ActiveStatusRequest activeStatusRequest);
        /// <summary>
        /// The target device is optional and defaults to null.
        /// </summary>
        void InitiateCall(string c9RefNum, InitiateCall initiateCallRequest, AudioDeviceTarget? targetDevice = null);
        void ReleaseCall(string c9RefNum, ReleaseCall releaseCallRequest);
    }
}
