/*
 * Holds the JSON shapes of hoots, the users mapped to them and their locations, codecs and
 * settings, which nest into one another by id and by reference.
 */
using System;
using System.Collections.Generic;


namespace MineTra.Contracts.Gateway.Models
{
#pragma warning disable 1591
    public class Hoot
    {
        public int Id { get; set; }
        public int FirmId { get; set; }
        public int VcInstId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public int PacketSize { get; set; }
        public int MaxTalkers { get; set; }
        public int CodecId { get; set; }
        public Codec Codec { get; set; }
        public VcInst VcInst { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? UpdatedOn { get; set; }
        /// <summary>
        /// Talkers starts as an empty list, so it stays non-null unless the deserializer or a
        /// caller sets it to null.
        /// </summary>
        public List<Talker> Talkers { get; set; } = new List<Talker>();
        /// <summary>
        /// HootLocations also starts empty, with one map entry for each location the hoot has its
        /// own address and codec at.
        /// </summary>
        public List<HootLocationMap> HootLocations { get; set; } = new List<HootLocationMap>();
        public string DirectInwardDial { get; set; }
    }

    public class UserHootMap
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int HootId { get; set; }
        public Hoot Hoot { get; set; }
        public DateTime? CreatedOn { get; set; }
        /// <summary>
        /// CreatedBy is typed as object here, unlike the string it is on Hoot, so its value is
        /// whatever the deserializer makes of it.
        /// </summary>
        public object CreatedBy { get; set; }
        /// <summary>
        /// Talker marks whether this user may talk on the mapped hoot.
        /// </summary>
        public bool Talker { get; set; }
    }

    public class UserHootsConfiguration
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public bool Enabled { get; set; }
        public bool ForceRecorded { get; set; }
        public int LocationId { get; set; }
        public Location HootLocation { get; set; }
    }

    public class Codec
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime? CreatedOn { get; set; }
    }

    public class HootInfo
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public bool Enabled { get; set; }
        public bool ForceRecorded { get; set; }
        public int LocationId { get; set; }
        public Location Location { get; set; }
        /// <summary>
        /// Hoots has no initial value, so it is null whenever the source leaves it out.
        /// </summary>
        public List<UserHootMap> Hoots { get; set; }
    }

    public class HootLocationMap
    {
        public int Id { get; set; }
        public int HootId { get; set; }
        public int LocationId { get; set; }
        public Location HootLocation { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public int CodecId { get; set; }
        public Codec Codec { get; set; }
        /// <summary>
        /// CreatedOn is not nullable here, unlike on the other models, so a missing value reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public string CreatedBy { get; set; }
    }
#pragma warning restore 1591
}
