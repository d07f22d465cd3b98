namespace C9CallTypes.Pbx.Contracts.Services.SipServices
{
    using System;
    using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;


    /// <summary>
    /// Callback contract for receiving events from the SBC interface.
    /// </summary>
    public partial interface IAbtoPhoneCallback
    {
        /// <summary>
        /// Occurs when extension is registered.
        /// </summary>
        event Action<string> ExtensionRegistered;

        /// <summary>
        /// Occurs when extension registration failed.
        /// </summary>
        event Action<string> ExtensionRegistrationFailed;

        /// <summary>
        /// Occurs when extension is unregistered.
        /// </summary>
        event Action<string> ExtensionUnRegistered;

        /// <summary>
        /// Occurs when incoming call is detected.
        /// </summary>
        event Action<ISipCallInfo> IncomingCall;

        /// <summary>
        /// Occurs when call is established.
        /// </summary>
        event Action<ISipCallInfo> CallEstablished;

        /// <summary>
        /// Occurs when outging call has failed.
        /// </summary>
        event Action<string, int> OutgoingFailed;

        /// <summary>
        /// Occurs when the call is cleared at the remote end.
        /// </summary>
        event Action<string, string, string> CallCleared;

        /// <summary>
        /// Raised while an outgoing call is in the trying stage.
        /// </summary>
        event Action<ISipCallInfo> OutgoingTrying;

        /// <summary>
        /// Occurs when blind transfer failed .. happens if remote end cannot be reached.
        /// </summary>
        event Action<ISipCallInfo> TransferFailed;

        /// <summary>
        /// Occurs when call is put on hold.
        /// </summary>
        event Action<ISipCallInfo> OnCallHeld;
    }

    /// <summary>
    /// Defines the call sides on which a beep file is played.
    /// </summary>
    [FlagsAttribute]
    public enum BeepFileDirection
    {
        /// <summary>
        /// Play beep on local callside only
        /// </summary>
        eLocalOnly = 1,

        /// <summary>
        /// Play beep on remote callside only
        /// </summary>
        eRemoteOnly = 2,

        /// <summary>
        /// Play beep on both callside
        /// </summary>
        eBoth = 3
    }

    /// <summary>
    /// Defines values for configuring call level security encryption
    /// </summary>
    [FlagsAttribute]
    public enum EncryptedCallType
    {
        /// <summary>
        /// Zero means no encryption. As a flags enum, eSdesSrtp256_80 (0x3) includes the eSdesSrtp
        /// bit (0x1), so a HasFlag(eSdesSrtp) test is true for both.
        /// </summary>
        eNoEncryption = 0x0,
        /// <summary>
        /// Encrypted with SDES SRTP
        /// </summary>
        eSdesSrtp = 0x1,

        /// <summary>
        /// Encrypted with SDES 256-bit SRTP
        /// </summary>
        eSdesSrtp256_80 = 0x3
    }
}
