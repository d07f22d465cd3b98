/*
 * Declares a Prism event carrying a search string and whether Enter was pressed.
 */
using Prism.Events;

namespace C9CallTypes.Pbx.Events
{
    public class ContactSearch : PubSubEvent<ContactSearchInfo>
    {
    }

    public class ContactSearchInfo
    {
        public string SearchString { get; set; }

        public bool IsEnterKeyPress { get; set; }
    }
}
