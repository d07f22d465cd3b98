/*
 * Carries a group visible to the user and converts it to a SharedContactGroup by copying all five
 * of its fields into a new object.
 */
namespace DrameNix.Common.Community
{
    public record VisibleGroup
    {
        public long Id { get; set; }

        public string GroupName { get; set; } = string.Empty;

        public int CommunityId { get; set; }

        public string CommunityName { get; set; } = string.Empty;

        public string City { get; set; } = string.Empty;

        public SharedContactGroup AsSharedContactGroup()
            => new()
            {
                Id = Id,
                GroupName = GroupName,
                CommunityId = CommunityId,
                CommunityName = CommunityName,
                City = City
            };

        /// <summary>
        /// Static form of the conversion for use as a method group, e.g. in a LINQ Select; a null
        /// group throws.
        /// </summary>
        public static SharedContactGroup AsSharedContactGroup(VisibleGroup group)
            => group.AsSharedContactGroup();
    }
}
