/*
 * Carries a contact's speed-dial settings, identified by Id: outbound extension, box-on flag,
 * group broadcasts and button label.
 */
using System;
using System.Collections.Generic;

namespace DrameNix.Common.Models
{
    public record ContactSpeedDialPutDto
    {
        public Int64 Id { get; set; }
        public string DefaultOutboundExtension { get; set; }
        public bool AlwaysBoxOn { get; set; }
        public List<string> BoxOnGroupBroadcasts { get; set; }
        public string ButtonLabel { get; set; }
        /// <summary>
        /// Strings start empty and the broadcast list starts as a new empty list, so none is null
        /// on a new instance; AlwaysBoxOn defaults to false.
        /// </summary>
        public ContactSpeedDialPutDto()
        {
            DefaultOutboundExtension = string.Empty;
            BoxOnGroupBroadcasts = new List<string>();
            ButtonLabel = string.Empty;
        }
    }
}
