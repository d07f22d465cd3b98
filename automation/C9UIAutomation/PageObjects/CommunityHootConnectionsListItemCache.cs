
/*
 * Immutable snapshot of one hoot connection row, holding the button label, subscriber count, page,
 * id and the add and remove button states. Equality and hash code depend only on Id, so a snapshot
 * matches any other snapshot with the same Id regardless of its other fields.
 */
namespace C9UIAutomation.PageObjects
{
    public class CommunityHootConnectionsListItemCache : ICommunityHootConnectionsListItem, ICommunityConnectionsListItemCache
    {
        public CommunityHootConnectionsListItemCache(string buttonLabel, int subscribers, string page, string id,
            bool hasAddButton, bool addButtonEnabled, bool hasRemoveButton, bool removeButtonEnabled)
        {
            ButtonLabel = buttonLabel;
            Subscribers = subscribers;
            Page = page;
            Id = id;
            HasAddButton = hasAddButton;
            AddButtonEnabled = addButtonEnabled;
            HasRemoveButton = hasRemoveButton;
            RemoveButtonEnabled = removeButtonEnabled;
        }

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
            // Other types and null fall through to object's reference equality.
            var other = obj as CommunityHootConnectionsListItemCache;
            if (other != null)
            {
                // Calls the typed overload, which compares Id alone; two null Ids count as equal.
                return other.Equals(this);
            }

            return base.Equals(obj);
        }

        protected bool Equals(CommunityHootConnectionsListItemCache other)
        {
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, so snapshots that compare equal with null Ids share a hash
            // code.
            if (Id == null)
            {
                return 0;
            }

            return Id.GetHashCode();
        }
    }
}
