using System.Collections.Generic;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Hoot.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.RingDown.Contracts;
using C9CallTypes.ShoutDown.Contracts;
using C9CallTypes.TvAudio.Contracts;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.DialPadState
{
	/// <summary>
	/// Store of dial pad connections; cloud dial tone connections can form a tree under one parent.
	/// </summary>
	public interface IConnectionStore
	{
		/// <summary>
		///  Removes all the connections.
		/// </summary>
		void Clear();

		#region Create Connection Methods.

		/// <summary>
		/// Creates a cdt connection.
		/// </summary>
		/// <returns>Instance.</returns>
		ICloudDialToneConnection AppendCdtConnection(
			AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item,
			IParentConnection parent,
			CloudDialToneInvokeMode mode);

		/// <summary>
		/// Generic creation for call types that have no dedicated method.
		/// </summary>
		T CreateConnection<T>(AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item,
			InvokeMode connectionMode) where T : IConnection;

		IShoutDownConnection CreateShoutDownConnection(AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item,
			CompositeInvokeMode connectionMode);

		IHootConnection CreateHootConnection(AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item,
			CompositeInvokeMode connectionMode);

		ITvAudioConnection CreateTVAudioConnection(AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item,
			CompositeInvokeMode connectionMode);

		IRingDownConnection CreateRingDownConnection(AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item,
			RingDownInvokeMode connectionMode);

		IIntercomConnection CreateIntercomConnection(AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item,
			IntercomMode intercomMode);

		IPbxConnection CreatePbxConnection(AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item, PbxInvokeMode connectionMode);

		ICloudDialToneConnection CreateCloudDialToneConnection(
			AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item,
			CloudDialToneInvokeMode connectionMode);

		ICloudDialToneBoxOnConnection CreateCloudDialToneBoxOnConnection(
			AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item, CloudDialToneBoxedOnInvokeMode connectionMode);

		/// <summary>
		/// Creates a mode-constrained cdt unsupervised connection.
		/// </summary>
		ICloudDialToneConnection CreateCloudDialToneUnsupervisedConnection(
			AudioDeviceTarget deviceTarget,
			IConnectionUnderlying item, CloudDialToneInvokeMode connectionMode,
			string conferenceId);

		/// <summary>
		/// Builds a connection for another device and mode out of an existing one.
		/// </summary>
		ICloudDialToneConnection CreateFrom(ICloudDialToneConnection oldConnection,
			AudioDeviceTarget device, CloudDialToneInvokeMode mode);

		#endregion

		/// <summary>
		/// Returns the list of connections matching the deviceTarget and callType.
		/// </summary>
		IEnumerable<IConnection> FindTopLevelOnly(AudioDeviceTarget? deviceTarget, CallType connectionType);

		/// <summary>
		/// Get all connections.
		/// </summary>
		IList<IConnection> GetAllConnections();

		/// <summary>
		/// Gets a the first level (cdt, known as leg1) cdt connection. This will correctly return a bridged call.
		/// </summary>
		
		ICloudDialToneConnection GetCloudDialToneLeg1();

		/// <summary>
		/// Gets the number of connections matching a specific call type.
		/// </summary>
		int GetNumberOfConnections(params CallType[] callTypes);

		/// <summary>
		/// Gets the number of connections matching a specific call type.
		/// </summary>
		int GetNumberOfConnections(IList<string> ids, params CallType[] callTypes);

		/// <summary>
		/// Counts connections whose id is in ids, with the given call type, on one of the listed
		/// devices.
		/// </summary>
		int GetNumberOfConnections(IList<string> ids, CallType callType, IList<AudioDeviceTarget> devices);

		/// <summary>
		/// Returns matched connection.
		/// </summary>
		IConnection Match(string id);

		/// <summary>
		/// Typed lookup by id.
		/// </summary>
		T Match<T>(string id) where T : IConnection;

		/// <summary>
		/// Finds all connections associated with this conference id.
		/// </summary>
		IEnumerable<ICloudDialToneConnection> MatchConferenceConnections(string confId);

		/// <summary>
		/// Returns matched connection by type.
		/// </summary>
		IEnumerable<IConnection> Match(CallType connectionType);

		/// <summary>
		///  Removes a connection and it's children.
		/// </summary>
		bool RemoveConnection(IConnection connection);

		/// <summary>
		/// Assigns a conference transfer request to a cdt connection.
		/// </summary>
		/// <param name="connection">Connection to assign it to.</param>
		/// <param name="request">Conference transfer request.</param>
		void AssignConfTransferRequest(ICloudDialToneConnection connection, ICdtRequest request);

		/// <summary>
		/// Assigns SFU info to a cdt connection.
		/// </summary>
		/// <param name="connection">Connection to assign it to.</param>
		/// <param name="conferenceId">C9Ref in conference (C9Ref value).</param>
		/// <param name="socketId">Id of socket in the SFU this belongs to.</param>
		void AssignSfuInfo(ICloudDialToneConnection connection, string conferenceId, string socketId);

		/// <summary>
		/// Clears out conference while someone is in the SFU.
		/// </summary>
		/// <param name="connection">CDT Connection that's currently en route in the conference state.</param>
		void ClearSfuInfo(ICloudDialToneConnection connection);

		/// <summary>
		/// Removes all active connections (does NOT get inactive)
		/// Note: after, GetAllConnections should be zero.
		/// </summary>
		/// <param name="deviceTarget"></param>
		/// <param name="callTypes">Connections to remove.</param>
		/// <returns>A list of connections.</returns>
		IEnumerable<IConnection> RemoveActiveConnections(AudioDeviceTarget? deviceTarget,
			params CallType[] callTypes);

		/// <summary>
		/// The Append methods add a child under an existing parent connection, while the Create
		/// methods add a top-level connection.
		/// </summary>
		IShoutDownConnection AppendShoutDownConnection(AudioDeviceTarget deviceTarget, IButtonDialPadItem item,
			IParentConnection parent);

		/// <summary>
		/// Each device paired with the call type using it; one device can appear for more than one
		/// type.
		/// </summary>
		IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetAllUsedDevices();

		ICloudDialToneBoxOnConnection AppendBoxOnConnection(AudioDeviceTarget targetDevice,
			IConnectionUnderlying underlying, IParentConnection connection);

		/// <summary>
		/// Records the conference id of an unsupervised cloud dial tone connection.
		/// </summary>
		void AssignUnsupervisedConferenceId(ICloudDialToneConnection connection, string conferenceId);
	}
}
