using DrameNix.Common.Pbx.Models;
using System;

namespace DrameNix.Common.Pbx
{
    /// <summary>
    /// Extends the base callbacks with shared-line, MWI, diversion, privacy, and transfer
    /// notifications.
    /// </summary>
    public interface IAbtoPhoneCiscoCallback : IAbtoPhoneCallback
    {
        // Summary:
        //     Event that notifies plugin client that the call has been completed elsewhere.
        event Action<SipCallInfo> CallCompletedElsewhere;
        //
        // Summary:
        //     Occurs when Message Wating Indication (MWI) notification has been received.
        event Action<string, bool, int> MessageWaiting;
        // Summary:
        //     Occurs when Message Wating Indication (MWI) notification for particular extension
        //     line has been received.
        event Action<string, bool, int> MessageWaitingLineNo;
        // Summary:
        //     Occurs when there has been an extension call diversion state changes.
        event Action<string, string, string> CfwdExtensionLineUpdate;
        // Summary:
        //     Occurs when there has been a new call on a shared line.
        event Action<SipCallNotifyInfo> SharedLineActive;
        // Summary:
        //     Occurs when there has been a hold call on a shared line.
        event Action<SipCallNotifyInfo> SharedLineHeld;
        //
        // Summary:
        //     Occurs when there has been a clear call on a shared line.
        event Action<SipCallNotifyInfo, SipCallNotifyInfo> SharedLineEnded;
        // Summary:
        //     Occurs when SIP update transfer indication message has been received and need
        //     to be processed.
        event Action<SipCallUpdateInfo> ProcessUpdateMessage;
        /// <summary>
        /// Takes no arguments, so handlers cannot tell which call's refer failed.
        /// </summary>
        event Action FailedRefer;

        //
        // Summary:
        //     Occurs when the BLF privacy indication has been received.
        event Action<bool> PrivacyRefer;

        //
        // Summary:
        //     Occurs when the joiner entered into conference call.
        event Action<int> EntranceToneRefer;
        //
        // Summary:
        //     Occurs when failed to divert call to another subscriber;
        event Action<int, string> FailedDivert;
        // Summary:
        //     Occers when call has been hold or retrieved by remote;
        event Action<string, string> HoldRetrieveRefer;
    }
}
