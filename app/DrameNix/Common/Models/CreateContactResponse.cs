/*
 * Holds the result of a contact creation: an Id, a status flag and a message version string.
 */
using System;

namespace DrameNix.Common.Models
{
    public record CreateContactResponse
    {
        public Int64 Id { get; set; }
        public bool Status { get; set; }
        public string MessageVersion { get; set; }
    }
}
