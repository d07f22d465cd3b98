/*
 * Pairs a combo box label with its value in seconds, for example "3 Sec" with 3.
 */
namespace QuabeVia.Components.Settings.Notifications
{
    public class ComboBoxTimePair
    {
        public ComboBoxTimePair(string key, int value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }

        public int Value { get; set; }
    }
}
