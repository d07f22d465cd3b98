/*
 * Group contact read from JSON under camel-case keys, convertible to a SharedContactGroup. The
 * private conversion copies both ids and replaces null names and city with empty strings; the
 * static AsSharedContactGroup forwards to it. ToString and PrintMembers are written out explicitly
 * and produce text such as "SharedContactGroupDto { GroupId = 7, GroupName = X, CommunityId = 2,
 * CommunityName = Y, City =  }" when City is null.
 */
using DrameNix.Common.Community;
using Newtonsoft.Json;

using System.Text;

namespace DrameNix.Common.Models
{
    public record SharedContactGroupDto
    {
        [JsonProperty("groupId")] public int GroupId { get; set; }
        [JsonProperty("groupName")] public string GroupName { get; set; }
        [JsonProperty("communityId")] public int CommunityId { get; set; }
        [JsonProperty("communityName")] public string CommunityName { get; set; }
        [JsonProperty("city")] public string City { get; set; }

        private SharedContactGroup AsSharedContactGroup()
        {
            return new SharedContactGroup
            {
                Id = GroupId,
                GroupName = GroupName ?? string.Empty,
                CommunityId = CommunityId,
                CommunityName = CommunityName ?? string.Empty,
                City = City ?? string.Empty,
            };
        }

        public static SharedContactGroup AsSharedContactGroup(SharedContactGroupDto group)
        {
            // Throws NullReferenceException when group is null.
            return group.AsSharedContactGroup();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(nameof(SharedContactGroupDto));
            builder.Append(" { ");
            // This PrintMembers returns true, so a space is written before the closing brace.
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        protected virtual bool PrintMembers(StringBuilder builder)
        {
            builder.Append("GroupId = ");
            builder.Append(GroupId);
            builder.Append(", GroupName = ");
            // Casting to object selects Append(object), which writes nothing for null, leaving
            // just the label.
            builder.Append((object) GroupName);
            builder.Append(", CommunityId = ");
            builder.Append(CommunityId);
            builder.Append(", CommunityName = ");
            builder.Append((object) CommunityName);
            builder.Append(", City = ");
            builder.Append((object) City);
            return true;
        }
    }
}
