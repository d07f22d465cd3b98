/*
 * Declares a cloud dial tone call connection that carries SFU conference data, an unsupervised
 * conference id, a switching flag and an attached conference or transfer request.
 */
namespace C9CallTypes.CloudDialTone.Contracts.Connection
{
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;

    public interface ICloudDialToneConnection : IConnection<CloudDialToneInvokeMode>, IParentConnection, IDialToneConnection
    {
        string ConferenceId { get; }

        bool IsSfu { get; }

        string SocketId { get; }

        ICdtRequest ConfTransferRequest { get; }

        bool IsSwitching { get; set; }

        void AssignConfTransferRequest(ICdtRequest request);

        /// <summary>
        /// The conference id and socket id are set together here, and both are read back through
        /// ConferenceId and SocketId. ClearSfuInfo undoes this assignment.
        /// </summary>
        void AssignSfuInfo(string conferenceId, string socketId);

        void ClearSfuInfo();

        void AssignUnsupervisedConferenceId(string conferenceId);
    }
}
