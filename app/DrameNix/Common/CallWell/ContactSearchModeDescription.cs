/*
 * Pairs a contact search mode with its display name; both are set once in the constructor and
 * never change.
 */
namespace DrameNix.Common.CallWell
{
    using Prism.Mvvm;

    public class ContactSearchModeDescription : BindableBase
    {
        public ContactSearchMode SearchMode { get; }

        public string Name { get; }

        public ContactSearchModeDescription(string name, ContactSearchMode searchMode)
        {
            SearchMode = searchMode;
            Name = name;
        }
    }
}
