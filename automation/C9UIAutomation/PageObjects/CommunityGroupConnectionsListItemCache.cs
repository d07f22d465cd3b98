
/*
 * Immutable snapshot of one group connection row. It holds the column texts, the subscriber count,
 * the row id and the add and remove button states, all passed in at construction. Equality and
 * hashing use only Id, so two snapshots with the same Id match even when their other fields
 * differ.
 */
namespace C9UIAutomation.PageObjects
{
    public class CommunityGroupConnectionsListItemCache : ICommunityGroupConnectionsListItem, ICommunityConnectionsListItemCache
    {
        public CommunityGroupConnectionsListItemCache(string myGroup, string counterpartyFirm,
            string counterpartyGroup, string buttonLabel, int subscribers, string page, string id,
            bool hasAddButton, bool addButtonEnabled, bool hasRemoveButton, bool removeButtonEnabled)
        {
            MyGroup = myGroup;
            CounterpartyFirm = counterpartyFirm;
            CounterpartyGroup = counterpartyGroup;
            ButtonLabel = buttonLabel;
            Subscribers = subscribers;
            Page = page;
            Id = id;
            HasAddButton = hasAddButton;
            AddButtonEnabled = addButtonEnabled;
            HasRemoveButton = hasRemoveButton;
            RemoveButtonEnabled = removeButtonEnabled;
        }

        public string MyGroup { get; }
        public string CounterpartyFirm { get; }
        public string CounterpartyGroup { get; }
        public string ButtonLabel { get; }
        public int Subscribers { get; }
        public string Page { get; }
        public string Id { get; }
        public bool HasAddButton { get; }
        public bool AddButtonEnabled { get; }
        public bool HasRemoveButton { get; }
        public bool RemoveButtonEnabled { get; }

        public override bool Equals(object obj)
        {
            // A different type, including null, falls through to base.Equals, which for object is
            // reference equality.
            var other = obj as CommunityGroupConnectionsListItemCache;
            if (other != null)
            {
                // Calls the typed overload below, so the comparison uses Id alone; two null Ids
                // compare equal.
                return other.Equals(this);
            }

            return base.Equals(obj);
        }

        protected bool Equals(CommunityGroupConnectionsListItemCache other)
        {
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, which stays consistent with null Ids comparing equal.
            if (Id == null)
            {
                return 0;
            }

            return Id.GetHashCode();
        }
    }
}
