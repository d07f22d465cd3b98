/*
 * Event argument types. Each one carries a single DTO: a call status, a reject message or an
 * active-status snapshot.
 */
using System;
using DrariRia.Dto;


namespace QuabeVia.Components.VirtualCtiRemoteControl;

public class SentCallStatusMessageArgs: EventArgs
{
	public CallStatus CallStatus { get; set; }

}

public class SentRejectStatusMessageArgs: EventArgs
{
	public RejectMessage RejectMessage { get; set; }

}

public class SentActiveStatusMessageEventArgs: EventArgs
{
	public ActiveStatus ActiveStatus { get; set; }

}
