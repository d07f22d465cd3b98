/*
 * Extends the CTI remote controller contract with Start and Stop, starting and releasing calls by
 * reference number, and events for sent reject, call-status and active-status messages.
 */
using System;
using C9RemoteContracts;

namespace QuabeVia.Components.VirtualCtiRemoteControl
{
    public interface IVirtualCtiRemoteController : ICtiRemoteController
    {
        event EventHandler<SentRejectStatusMessageArgs> SentRejectMessageEvent;
        event EventHandler<SentCallStatusMessageArgs> SentCallStatusMessageEvent;
        event EventHandler<SentActiveStatusMessageEventArgs> SentActiveStatusMessageEvent;

        void Start();
        void Stop();
        void InitiateCall(string c9RefNumber, bool privacyOn);
        void ReleaseCall(string c9RefNumber);
    }
}
