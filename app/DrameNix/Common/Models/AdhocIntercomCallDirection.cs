/*
 * Whether an ad hoc intercom call was placed or received.
 */
namespace DrameNix.Common.Models {
    public enum AdhocIntercomCallDirection {
        Called,
        Received
    }
}
