/*
 * Carries only the identifier of the contact to delete.
 */
#nullable disable

namespace DrameNix.Common.Models
{
    public record ContactDeleteDto
    {
        public long Id { get; set; }
    }
}
