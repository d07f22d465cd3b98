/*
 * Whether a recent dynamic intercom entry is still ongoing or finished.
 */
namespace C9CallTypes.Intercom.Contracts.Services {
    public enum DynamicIntercomRecentStatus {
        Ongoing,
        Finished
    }
}
