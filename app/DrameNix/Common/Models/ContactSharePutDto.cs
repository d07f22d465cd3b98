/*
 * Carries user and group ids to add to a contact's sharing, identified by Id.
 */
using System;
using System.Collections.Generic;

namespace DrameNix.Common.Models
{
    public record ContactSharePutDto
    {
        public Int64 Id { get; set; }
        public List<Int64> AddUserIds { get; set; }
        public List<Int64> AddGroupIds { get; set; }
        /// <summary>
        /// Both lists start empty, so an unset side is an empty list, not null.
        /// </summary>
        public ContactSharePutDto()
        {
            AddUserIds = new List<Int64>();
            AddGroupIds = new List<Int64>();
        }
    }
}
