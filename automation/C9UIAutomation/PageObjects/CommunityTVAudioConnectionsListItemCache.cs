/*
 * Holds a read-only snapshot of one TV audio connection row, as built by the item page's Cache
 * method. Snapshots are compared by Id only.
 */
namespace C9UIAutomation.PageObjects
{
    public class CommunityTVAudioConnectionsListItemCache : ICommunityTVAudioConnectionsListItem, ICommunityConnectionsListItemCache
    {
        public CommunityTVAudioConnectionsListItemCache(string buttonLabel, string page, string id, bool hasAddButton, bool addButtonEnabled, bool hasRemoveButton, bool removeButtonEnabled)
        {
            ButtonLabel = buttonLabel;
            Page = page;
            Id = id;
            HasAddButton = hasAddButton;
            AddButtonEnabled = addButtonEnabled;
            HasRemoveButton = hasRemoveButton;
            RemoveButtonEnabled = removeButtonEnabled;
        }

        public string ButtonLabel { get; }

        public string Page { get; }

        public string Id { get; }

        public bool HasAddButton { get; }

        public bool AddButtonEnabled { get; }

        public bool HasRemoveButton { get; }

        public bool RemoveButtonEnabled { get; }

        /// <summary>
        /// other is typed as this class, so other.Equals(this) binds to the protected overload
        /// below and compares Ids. Any other object falls back to object's reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CommunityTVAudioConnectionsListItemCache;
            if (other != null)
            {
                return other.Equals(this);
            }

            return base.Equals(obj);
        }

        protected bool Equals(CommunityTVAudioConnectionsListItemCache other)
        {
            // Labels, page and button states are ignored, so two snapshots of the same row taken
            // before and after a button changes state are equal.
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            // Matches Equals by hashing only Id; a null Id hashes to 0.
            return Id?.GetHashCode() ?? 0;
        }
    }
}
