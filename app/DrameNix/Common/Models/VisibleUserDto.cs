/*
 * User with id and names, convertible to a VisibleUser and printed in record style. The properties
 * have no JsonProperty names. The private conversion turns null names into empty strings, and the
 * static AsVisibleUser forwards to it.
 */
using System.Text;

using DrameNix.Common.Community;
using Newtonsoft.Json;

namespace DrameNix.Common.Models
{
    public record VisibleUserDto
    {
        public long Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        private VisibleUser AsVisibleUser()
        {
            return new VisibleUser
            {
                Id = Id,
                FirstName = FirstName ?? string.Empty,
                LastName = LastName ?? string.Empty
            };
        }

        public static VisibleUser AsVisibleUser(VisibleUserDto contact)
        {
            // Throws NullReferenceException when contact is null.
            return contact.AsVisibleUser();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(nameof(VisibleUserDto));
            builder.Append(" { ");
            // This PrintMembers returns true, so a space is written before the closing brace. For
            // example, "VisibleUserDto { Id = 5, FirstName = X, LastName =  }" results when
            // LastName is null.
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        protected virtual bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Id = ");
            builder.Append(Id);
            builder.Append(", FirstName = ");
            // Casting to object selects Append(object), which writes nothing for a null name.
            builder.Append((object) FirstName);
            builder.Append(", LastName = ");
            builder.Append((object) LastName);
            return true;
        }
    }
}
