/*
 * Reads one row of the community contacts grid and turns it into a plain snapshot. The live item
 * page looks up each cell or button again on every property read. Cache copies those readings into
 * an immutable CommunityContactsListItemCached, along with the id and the add/remove button state
 * from its base. Snapshots compare and hash by Id alone, so they can be matched across separate
 * reads of the grid even when other columns differ.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CommunityContactsListItemPage
        : CommunityConnectionsListItemPageBase<CommunityContactsListItemCached>, ICommunityContactsListClickableItemPage
    {
        internal CommunityContactsListItemPage(
                IWindowElement windowElement,
                IElement       element
        ) : base(windowElement, element)
        {
        }

        public string Name                        => GetTextElement("ConnectionsContactsName").Text;
        public string Phone                       => GetTextElement("ConnectionsContactsPhone").Text;
        public string Type                        => GetTextElement("ConnectionsContactsType").Text;
        /// <summary>
        /// Unlike the other cells, Page is read by column index 3 of the data grid row rather than
        /// by automation id.
        /// </summary>
        public string Page                        => GetDataGridTextElement(3).Text;
        public bool   EditButtonEnabled           => GetButtonElement("ConnectionsContactsEditButton").Enabled;
        public bool   DeleteButtonEnabled         => GetButtonElement("ConnectionsContactsDeleteButton").Enabled;

        public void   ClickEditButton()      => GetButtonElement("ConnectionsContactsEditButton").Click();
        public void   ClickDeleteButton()    => GetButtonElement("ConnectionsContactsDeleteButton").Click();
        /// <summary>
        /// Each argument reads the live UI at this moment, so the snapshot stays as it was if the
        /// row later updates; the argument order matches the cached constructor's parameter list.
        /// </summary>
        public override CommunityContactsListItemCached Cache() =>
            new CommunityContactsListItemCached(
                    Name,
                    Phone,
                    Type,
                    Page,
                    EditButtonEnabled,
                    DeleteButtonEnabled,
                    GetId(),
                    HasAddButton,
                    AddButtonEnabled,
                    HasRemoveButton,
                    RemoveButtonEnabled);
    }

    /// <summary>
    /// Immutable copy of a contacts row; only Id takes part in equality and hashing.
    /// </summary>
    public class CommunityContactsListItemCached : ICommunityContactsListItem
    {
        public CommunityContactsListItemCached(
            string name,
            string phone,
            string type,
            string page,
            bool   editButtonEnabled,
            bool   deleteButtonEnabled,
            string id,
            bool hasAddButton,
            bool addButtonEnabled,
            bool hasRemoveButton,
            bool removeButtonEnabled)
        {
            Name                =             name;
            Phone               =             phone;
            Type                =             type;
            Page                =             page;
            EditButtonEnabled   =             editButtonEnabled;
            DeleteButtonEnabled =             deleteButtonEnabled;
            Id                  =             id;
            HasAddButton        =             hasAddButton;
            AddButtonEnabled    =             addButtonEnabled;
            HasRemoveButton     =             hasRemoveButton;
            RemoveButtonEnabled =             removeButtonEnabled;
        }

        public string Name                { get; }
        public string Phone               { get; }
        public string Type                { get; }
        public string Page                { get; }
        public bool   EditButtonEnabled   { get; }
        public bool   DeleteButtonEnabled { get; }
        public string Id                  { get; }
        public bool   HasAddButton        { get; }
        public bool   AddButtonEnabled    { get; }
        public bool   HasRemoveButton     { get; }
        public bool   RemoveButtonEnabled { get; }

        public override bool Equals(object obj)
        {
            if (obj is CommunityContactsListItemCached item)
            {
                // Overload resolution picks the protected typed Equals here, so the comparison is
                // by Id; other types fall through to reference equality in object.Equals.
                return item.Equals(this);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// A null Id hashes to 0, and string.Equals treats two null Ids as equal, so two snapshots
        /// without ids compare equal and share a hash.
        /// </summary>
        public override int GetHashCode() => this.Id?.GetHashCode() ?? 0;

        protected bool Equals(CommunityContactsListItemCached other)
        {
            return string.Equals(this.Id, other.Id);
        }
    }
}
