/*
 * Result of IDialogService.ShowDialogTripleOption: cancel, or clear on this page or on all pages.
 */
namespace DrameNix.Common.Events
{
    public enum TripleOptionPromptResponse
    {
        Cancel,
        ClearOnThisPage,
        ClearOnAllPages
    }
}
