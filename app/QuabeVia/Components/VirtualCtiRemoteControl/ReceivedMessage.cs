/*
 * Records of messages listed in the remote-control window. StatusMessage holds one per-button
 * status or reject entry with its parsed code and reason, and ReceivedMessage holds one incoming
 * message as formatted JSON.
 */
using System;

namespace QuabeVia.Components.VirtualCtiRemoteControl;

public class StatusMessage
{
    public string MessageType { get; set; }

	public DateTime TimestampReceived { get; set; }

	public long? TsNow { get; set; }

	public string ShortStatus { get; set; }

	public string StatusCode { get; set; }

	public string StatusReason { get; set; }

	public string Message { get; set; }

}

public class ReceivedMessage
{
	public string MessageType { get; set; }

	public DateTime TimestampReceived { get; set; }

	public string Message { get; set; }

}
