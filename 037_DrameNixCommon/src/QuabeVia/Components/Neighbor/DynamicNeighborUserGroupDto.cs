/*
 * Plain data holder for a firm's group of neighbor users, with group creation and update times and
 * fields recording which service, version, request URL and transaction wrote the document. It has
 * no logic, and nothing sets the properties, so Users stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace QuabeVia.Components.Neighbor
{
    public class DynamicNeighborUserGroupDto
    {
        public string Description { get; set; }
        public string DocumentCreatorServiceName { get; set; }
        /// <summary>
        /// An epoch-millisecond value this large overflows int, so it is long, like
        /// DocumentChangedEpochMillis.
        /// </summary>
        public long DocumentUpsertIntoLocalESEpochMillis { get; set; }
        public IEnumerable<DynamicNeighborUserDto> Users { get; set; }
        public DateTime GroupLastUpdated { get; set; }
        public string DocumentCreatorServiceVersion { get; set; }
        public string GroupName { get; set; }
        public int FirmId { get; set; }
        public long DocumentChangedEpochMillis { get; set; }
        public DateTime GroupCreatedOn { get; set; }
        public string ApplicationTransactionId { get; set; }
        public string DocumentCreatorRequestUrl { get; set; }
        public int Id { get; set; }
    }
}
