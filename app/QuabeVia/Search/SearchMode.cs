/*
 * Offers two search modes, All and Intercom.
 */
using System.Runtime.CompilerServices;
using QuabeVia.Components.DialBoard;

namespace QuabeVia.Search {
    public enum SearchMode {
        All,
        Intercom
    }
}
