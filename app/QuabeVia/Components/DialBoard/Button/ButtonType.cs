/*
 * Lists the four kinds of dial board button.
 */
using DrameNix.Common;

namespace QuabeVia.Components.DialBoard.Button {
    public enum ButtonType {
        Shoutdown,
        Ringdown,
        LargeHoot,
        Intercom
    }
}
