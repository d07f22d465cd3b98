/*
 * Pairs a tag value, used as the selected type, with the label text shown for it.
 */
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
