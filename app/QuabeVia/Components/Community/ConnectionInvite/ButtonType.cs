/*
 * Pairs a button-type tag with its display label for the invitation dialog's type choices.
 */
#region using

#endregion

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class ButtonType
    {
        public ButtonType(string tag, string label)
        {
            Tag = tag;
            Label = label;
        }

        public string Tag { get; set; }
        public string Label { get; set; }
    }
}
