/*
 * Describes a location with its firm, state and country. Several fields are typed as object, so
 * they keep whatever the deserializer produces for them.
 */
using System;

namespace MineTra.Contracts.Gateway.Models
{
    public class Location
    {
        public int Id { get; set; }
        public int FirmId { get; set; }
        public Firm Firm { get; set; }
        /// <summary>
        /// Name, City, Zip, CreatedBy and UpdatedOn are object-typed, so callers must check their
        /// runtime type before use.
        /// </summary>
        public Object Name { get; set; }
        public Object City { get; set; }
        public Object Zip { get; set; }
        public State State { get; set; }
        public Country Country { get; set; }
        public DateTime? CreatedOn { get; set; }
        public Object CreatedBy { get; set; }
        public Object UpdatedOn { get; set; }
    }

    public class State
    {
        public int Id { get; set; }
        public Object Name { get; set; }
        public int CountryId { get; set; }
        /// <summary>
        /// Country here is a plain object, apart from the typed Country on Location.
        /// </summary>
        public Object Country { get; set; }
    }

    public class Country
    {
        public int Id { get; set; }
        public Object Sortname { get; set; }
        public Object Name { get; set; }
    }
}
