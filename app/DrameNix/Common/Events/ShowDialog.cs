/*
 * Declares paired Prism events for requesting a dialog and for reporting that it closed. Both
 * carry a DialogInfo describing the title, message, button type, default button, countdown and
 * cancellation token.
 */
namespace DrameNix.Common.Events
{
    using global::Prism.Events;

    public class ShowDialog : PubSubEvent<DialogInfo>
    {
    }

    public class ShowDialogClosed : PubSubEvent<DialogInfo>
    {
    }

    public class DialogInfo
    {
        /// <summary>
        /// Each instance gets a fresh Guid that cannot be reassigned. The defaults are OkCancel
        /// buttons, Ok as the default choice and a token that never cancels.
        /// </summary>
        public DialogInfo()
        {
            Id = System.Guid.NewGuid();
            Type = DialogType.OkCancel;
            DialogDefault = DefaultDialogType.Ok;
            CancellationToken = System.Threading.CancellationToken.None;
        }

        public System.Guid Id { get; private set; }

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
