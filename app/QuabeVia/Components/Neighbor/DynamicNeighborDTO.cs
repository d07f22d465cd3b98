/*
 * Plain data-transfer shapes with no logic: a neighbor user group carrying its users, descriptive
 * text, creation and update times as DateTime, and document bookkeeping times as epoch
 * milliseconds.
 */
using System;
using System.Collections.Generic;
using DrameNix.Common.Neighbor;

namespace QuabeVia.Components.Neighbor
{
    /// <summary>
    /// The flag here is named Enabled, while the neighbor model used by the view model exposes
    /// IsEnabled, so mapping between the two has to rename it.
    /// </summary>
    public class DynamicNeighborUserDto
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public bool Enabled { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
    
    public class DynamicNeighborUserGroupDto {
        public string Description { get; set; }
        public string DocumentCreatorServiceName { get; set; }
        /// <summary>
        /// An epoch-millisecond value this large overflows int, so it is long, like
        /// DocumentChangedEpochMillis.
        /// </summary>
        public long DocumentUpsertIntoLocalESEpochMillis { get; set; }
        public IEnumerable<DynamicNeighborUserDto> Users { get; set; }
        /// <summary>
        /// GroupLastUpdated and GroupCreatedOn are DateTime values, unlike the long
        /// epoch-millisecond fields, so comparing the two kinds of timestamp needs a conversion.
        /// </summary>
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
