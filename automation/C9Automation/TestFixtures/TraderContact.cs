/*
 * Wraps a contact belonging to a firm as a test fixture. It can be built directly from a firm and
 * id, or from one of three contact records, each time resolving the firm through
 * TestFixtureService. Equality and hashing use only Id, so fixtures from different record kinds
 * match when their ids agree.
 */
using System;

using C9Automation.BackEndApis.Domain.SharedContact;
using DrariRia.Dto;

namespace C9Automation.TestFixtures
{
    public class TraderContact : ITestFixture, IEquatable<TraderContact>
    {
        public TraderContact(TraderFirm firm, long id)
        {
            Firm = firm;
            Id = id;
        }

        public FixtureType FixtureType { get; set; }

        public TraderFirm Firm { get; set; }

        public long Id { get; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CreatedBy { get; set; }

        public string ButtonLabel { get; set; }

        /// <summary>
        /// Only this record kind fills ButtonLabel, and it fills CreatedBy from the record's
        /// UserName.
        /// </summary>
        public TraderContact(Contact contact) : this(TestFixtureService.GetFirm(contact.FirmId), contact.Id)
        {
            FirstName = contact.FirstName;
            LastName = contact.LastName;
            ButtonLabel = contact.ButtonLabel;
            CreatedBy = contact.UserName;
        }

        /// <summary>
        /// FirmId and Id must have values. ButtonLabel and CreatedBy stay null because this record
        /// kind does not set them. The constructor below follows the same rule.
        /// </summary>
        public TraderContact(SharedContactFirmLevel contact) : this(TestFixtureService.GetFirm(contact.FirmId.Value), contact.Id.Value)
        {
            FirstName = contact.FirstName;
            LastName = contact.LastName;
        }

        public TraderContact(SharedContactWithDetails contact) : this(TestFixtureService.GetFirm(contact.FirmId.Value), contact.Id.Value)
        {
            FirstName = contact.FirstName;
            LastName = contact.LastName;
        }

        public bool Equals(TraderContact other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The firm is not compared. The same Id in two firms still counts as equal.
            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((TraderContact)obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
