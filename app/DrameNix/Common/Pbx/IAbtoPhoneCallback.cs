using DrameNix.Common.Pbx.Models;
using System;

namespace DrameNix.Common.Pbx
{
    /// <summary>
    /// Engine-neutral call events that processors raise once the native callbacks have been
    /// translated.
    /// </summary>
    public interface IAbtoPhoneCallback
    {
        // Summary:
        //     Occurs when SIP extension has been successfully registered.
        event Action<string> ExtensionRegistered;

        //
        // Summary:
        //     Occurs when SIP extension registration has been failed.
        event Action<string> ExtensionRegistrationFailed;

        //
        // Summary:
        //     Occurs when SIP extension has been unregistered.
        event Action<string> ExtensionUnRegistered;
        //
        // Summary:
        //     Occurs when incoming call notification has been received.
        event Action<SipCallInfo> IncomingCall;
        //
        // Summary:
        //     Occurs when the call has been established.
        event Action<SipCallInfo> CallEstablished;
        //
        // Summary:
        //     Occurs when outgoing call failed.
        event Action<string, int> OutgoingFailed;
        //
        // Summary:
        //     Occurs when call has been cleared.
        event Action<string, string, string> CallCleared;
        //
        // Summary:
        //     Occurs when an outgoing call 'trying' notification has been received.
        event Action<SipCallInfo> OutgoingTrying;
        //
        // Summary:
        //     Occurs when failed to refer to another subscriber.
        event Action<SipCallInfo> TransferFailed;
        //
        // Summary:
        //     Occurs when a call has been put on hold (either local or remote).
        event Action<SipCallInfo> OnCallHeld;
    }
}
