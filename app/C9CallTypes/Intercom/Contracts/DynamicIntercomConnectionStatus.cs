/*
 * Stages of a dynamic intercom connection; None is the zero default.
 */
namespace C9CallTypes.Intercom.Contracts {
    public enum DynamicIntercomConnectionStatus {
        None,
        Connecting,
        Ringing,
        Connected,
        OnVoicemail,
        Disconnected,
        Pending
    }
}
