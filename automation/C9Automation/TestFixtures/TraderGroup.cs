/*
 * Represents a group fixture that belongs to one firm and is identified by its back-end Id,
 * comparing equal to any group with the same Id. Its Users list is recomputed from the
 * TestFixtureService user registry on each read. CreateUser goes through the firm, so the new user
 * is registered and placed in this group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.TestFixtures;

namespace C9Automation.TestFixtures
{
    public class TraderGroup : ITestFixture, IEquatable<TraderGroup>
    {
        public TraderGroup(TraderFirm firm, long id)
        {
            Id = id;
            Firm = firm;
        }

        public FixtureType FixtureType { get; set; }

        public long Id { get; }
        public TraderFirm Firm { get; }
        public string Name { get; set; }
        /// <summary>
        /// Matches users whose Groups contain a group with this Id.
        /// </summary>
        public List<TraderUser> Users => TestFixtureService.Users.Values.Where(u => u.Groups.Contains(this)).ToList();

        /// <summary>
        /// Resolves the firm from its key and reads the group's name from the back end, so the firm
        /// must be registered and the group must exist.
        /// </summary>
        public TraderGroup(TraderFirms firmRef, long id) : this(TestFixtureService.GetFirm(firmRef), id)
        {
            var group = BackEnd.BackEndService.GetGroup(Firm, Id);
            Name = group.Name;
        }

        /// <summary>
        /// GroupId must have a value, because reading Value on a null id throws
        /// InvalidOperationException.
        /// </summary>
        public TraderGroup(TraderFirm firm, global::C9Automation.BackEndApis.ManagementApi.Domain.Group.GroupView groupView) : this(firm, groupView.GroupId.Value)
        {
            Name = groupView.GroupName;
        }

        public TraderGroup CreateUser(TraderUsers userRef, TraderUserProfile userProfile)
        {
            Firm.CreateUser(userRef, userProfile.InGroup(this));
            return this;
        }

        public bool Equals(TraderGroup other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((TraderGroup)obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
