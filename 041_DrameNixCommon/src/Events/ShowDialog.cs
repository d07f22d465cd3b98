/*
 * Prism events for requesting a dialog and for reporting that it closed, both carrying a
 * DialogInfo. Each DialogInfo gets its own Guid at construction, and that Id cannot be changed
 * from outside, so a closed event can be matched to the request that carried the same Id.
 */
namespace DrameNix.Common.Events
{
    using Prism.Events;
    using System;

    public class ShowDialog : PubSubEvent<DialogInfo>
    {
        public ShowDialog() : base() { }
    }
    public class ShowDialogClosed : PubSubEvent<DialogInfo>
    {
        public ShowDialogClosed() : base() { }
    }

    public class DialogInfo
    {
        /// <summary>
        /// Defaults are OK/Cancel buttons with OK preselected and a token that never cancels.
        /// </summary>
        public DialogInfo()
        {
            Id = Guid.NewGuid();
            Type = DialogType.OkCancel;
            DialogDefault = DefaultDialogType.Ok;
            CancellationToken = System.Threading.CancellationToken.None;
        }

        public Guid Id { get; private set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public bool Status { get; set; }

        public object Tag { get; set; }

        public DialogType Type { get; set; }

        public DefaultDialogType DialogDefault { get; set; }

        public bool CountDown { get; set; }

        public int CountDownSeconds { get; set; }

        public System.Threading.CancellationToken CancellationToken { get; set; }
    }
}
