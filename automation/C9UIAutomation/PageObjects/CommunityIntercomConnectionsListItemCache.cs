
/*
 * Immutable snapshot of one intercom connection row, holding the users, groups, button label,
 * subscriber count, type, page, id and the add and remove button states. Equality and hashing use
 * only Id, so two snapshots taken of the same row at different times compare equal even if their
 * other values changed.
 */
namespace C9UIAutomation.PageObjects
{
    public class CommunityIntercomConnectionsListItemCache : ICommunityIntercomConnectionsListItem, ICommunityConnectionsListItemCache
    {
        public CommunityIntercomConnectionsListItemCache(string intercomUsers, string groups,
            string buttonLabel, int subscribers, string type, string page, string id,
            bool hasAddButton, bool addButtonEnabled, bool hasRemoveButton, bool removeButtonEnabled)
        {
            IntercomUsers = intercomUsers;
            Groups = groups;
            ButtonLabel = buttonLabel;
            Subscribers = subscribers;
            Type = type;
            Page = page;
            Id = id;
            HasAddButton = hasAddButton;
            AddButtonEnabled = addButtonEnabled;
            HasRemoveButton = hasRemoveButton;
            RemoveButtonEnabled = removeButtonEnabled;
        }

        public string IntercomUsers { get; }
        public string Groups { get; }
        public string ButtonLabel { get; }
        public int Subscribers { get; }
        public string Type { get; }
        public string Page { get; }
        public string Id { get; }
        public bool HasAddButton { get; }
        public bool AddButtonEnabled { get; }
        public bool HasRemoveButton { get; }
        public bool RemoveButtonEnabled { get; }

        public override bool Equals(object obj)
        {
            // A non-matching type or null falls through to base.Equals, which is object reference
            // equality.
            var other = obj as CommunityIntercomConnectionsListItemCache;
            if (other != null)
            {
                // Calls the typed overload below, so only Id is compared and two null Ids match.
                return other.Equals(this);
            }

            return base.Equals(obj);
        }

        protected bool Equals(CommunityIntercomConnectionsListItemCache other)
        {
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, consistent with null Ids comparing equal.
            if (Id == null)
            {
                return 0;
            }

            return Id.GetHashCode();
        }
    }
}
