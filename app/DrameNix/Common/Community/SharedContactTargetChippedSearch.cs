/*
 * Defines the targets a contact can be shared with, namely users and groups, plus a header entry.
 * All three implement IShareContactTarget and derive from one empty bindable base, and each
 * reports itself as visible.
 */
namespace DrameNix.Common.Community
{
    using Prism.Mvvm;

    public class ShareContactTargetChippedSearchHeader : SharedContactTargetChippedSearchBindable, IShareContactTarget
    {
        public bool IsSelectable { get; set; }

        public bool IsVisible => true;

        public string[] MultiSearch { get; } = [];

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// The header defaults to Id -1, and since IsSelectable has no initializer it starts not
        /// selectable, while users and groups start selectable.
        /// </summary>
        public long Id { get; set; } = -1;
    }

    public class SharedContactGroup : SharedContactTargetChippedSearchBindable, IShareContactTarget
    {
        public long Id { get; set; }

        public string GroupName { get; set; } = string.Empty;

        public int CommunityId { get; set; }

        public string CommunityName { get; set; } = string.Empty;

        public string City { get; set; } = string.Empty;

        public bool IsVisible => true;

        /// <summary>
        /// A group's display name is its GroupName.
        /// </summary>
        public string Name => GroupName;

        public bool IsSelectable { get; set; } = true;

        public string[] MultiSearch { get; }
    }

    public class SharedContactTargetChippedSearchBindable : BindableBase
    {
    }

    public class SharedContactUser : SharedContactTargetChippedSearchBindable, IShareContactTarget
    {
        public long Id { get; set; }

        public string FirstName { get; set; } = string.Empty;

        public string LastName { get; set; } = string.Empty;

        public string Username { get; set; } = string.Empty;
        
        public string City { get; set; } = string.Empty;

        public string Country { get; set; } = string.Empty;

        public bool IsVisible => true;

        /// <summary>
        /// Joined with one space, so a user with both names empty gets a single space as Name.
        /// </summary>
        public string Name => FirstName + " " + LastName;

        public bool IsSelectable { get; set; } = true;

        public string[] MultiSearch { get; }
    }
}
