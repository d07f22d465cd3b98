/*
 * Wraps a CdtCompleteConferenceTransferRequest as a connection request that routes to the
 * conference-transfer strategy. It is keyed by the leg two model's C9RefNum, and the wrapped
 * request supplies the logged details.
 */
#region

using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

#endregion

namespace C9CallTypes.CloudDialTone.Connection
{
	public class CdtConfTransferRequestRequest : ConnectionRequestBase,
		IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtConfTransferRequestResult>
	{
		/// <summary>
		/// confTransferRequest and its LegTwoModel must be non-null because the reference number is
		/// read before the body runs. Source is not set here and stays null unless assigned.
		/// </summary>
		public CdtConfTransferRequestRequest(CdtCompleteConferenceTransferRequest confTransferRequest, CloudDialToneInvokeMode invokeMode,
			AudioDeviceTarget? targetDevice, InvokeSource invokeSource)
			: base(invokeSource, confTransferRequest.LegTwoModel.C9RefNum, targetDevice)
		{
			InvokeMode = invokeMode;
			ConfTransferSipRequest = confTransferRequest;
		}

		public System.Action<CdtConfTransferRequestResult> ExecuteResult { get; set; }

		public void PostExecution(CdtConfTransferRequestResult result)
		{
			// No post-processing has to be done
		}

		protected override string GetRequestLogDetails()
		{
			var logDetails = "RequestId: " + ConfTransferSipRequest.RequestId + " LegOneC9Ref: " +  ConfTransferSipRequest?.LegOneModel.C9RefNum + ". Leg One Extension Number: " +
				ConfTransferSipRequest?.LegOneModel.GetExtensionNumber() + ". " +
				$"Leg Two Extension Number: {ConfTransferSipRequest?.LegTwoModel.GetExtensionNumber()}. ConferenceAction: {ConfTransferSipRequest?.ConferenceAction} ";

			// SFU mode, conference id and socket outcome are logged only when an SFU mode other
			// than None is set.
			if (ConfTransferSipRequest != null && ConfTransferSipRequest.SfuMode != SfuMode.None)
			{
				logDetails += $"SfuMode: {ConfTransferSipRequest.SfuMode}. ConferenceId: {ConfTransferSipRequest.ConferenceId} " +
				              $"SocketResultSucceed: {ConfTransferSipRequest.SocketResultSucceed}";
			}

			return logDetails;
		}

		public CdtCompleteConferenceTransferRequest ConfTransferSipRequest { get; set; }

		public ICdtExtensionAppearanceModel Source { get; set; }

		public CloudDialToneInvokeMode InvokeMode { get; set; }

		public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneConfTransferRequestStrategy;

		protected override string LogInvokeMode()
		{
			return InvokeMode.ToString();
		}
	}
}
