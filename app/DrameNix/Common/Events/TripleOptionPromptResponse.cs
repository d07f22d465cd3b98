/*
 * Answer to a prompt offering cancel, clear this page or clear all pages.
 */
namespace DrameNix.Common.Events {
    public enum TripleOptionPromptResponse {
        Cancel,
        ClearOnThisPage,
        ClearOnAllPages
    }
}
