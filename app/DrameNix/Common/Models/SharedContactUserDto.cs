/*
 * User contact read from JSON under camel-case keys, convertible to a SharedContactUser. The
 * private conversion keeps the long user id and replaces null first name, last name, username,
 * city and country with empty strings; the static AsSharedContactUser forwards to it. ToString and
 * PrintMembers are written out explicitly and list all six members in declaration order. For
 * example, with only UserId 42 set, the text is "SharedContactUserDto { UserId = 42, FirstName = ,
 * LastName = , Username = , City = , Country =  }".
 */
using DrameNix.Common.Community;
using Newtonsoft.Json;

using System.Text;

namespace DrameNix.Common.Models
{
    public record SharedContactUserDto
    {
        [JsonProperty("userId")] public long UserId { get; set; }
        [JsonProperty("firstName")] public string FirstName { get; set; }
        [JsonProperty("lastName")] public string LastName { get; set; }
        [JsonProperty("username")] public string Username { get; set; }
        [JsonProperty("city")] public string City { get; set; }
        [JsonProperty("country")] public string Country { get; set; }
        private SharedContactUser AsSharedContactUser()
        {
            return new SharedContactUser
            {
                Id = UserId,
                FirstName = FirstName ?? string.Empty,
                LastName = LastName ?? string.Empty,
                Username = Username ?? string.Empty,
                City = City ?? string.Empty,
                Country = Country ?? string.Empty
            };
        }

        public static SharedContactUser AsSharedContactUser(SharedContactUserDto contact)
        {
            // Throws NullReferenceException when contact is null.
            return contact.AsSharedContactUser();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(nameof(SharedContactUserDto));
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
            builder.Append("UserId = ");
            builder.Append(UserId);
            builder.Append(", FirstName = ");
            // A null value writes nothing after its label, as the example in the overview shows.
            builder.Append((object) FirstName);
            builder.Append(", LastName = ");
            builder.Append((object) LastName);
            builder.Append(", Username = ");
            builder.Append((object) Username);
            builder.Append(", City = ");
            builder.Append((object) City);
            builder.Append(", Country = ");
            builder.Append((object) Country);
            return true;
        }
    }
}
