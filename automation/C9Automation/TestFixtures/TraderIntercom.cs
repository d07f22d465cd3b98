/*
 * Models an intercom connection as a test fixture and describes intercoms to create.
 * TraderIntercom can be built from a label and one user, from an intercom AnyConnection, from a
 * virtual circuit instance, or from intercom details. In each case, user and group ids are
 * resolved through TestFixtureService, and equality and hashing use VcId. TraderIntercomProfile
 * records user and group references through SetParameter and later resolves them, either into a
 * CreateIntercomParameters with comma-joined ids or into fixture lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.BackEndApis.ManagementApi;
using C9Automation.BackEndApis.ManagementApi.Domain.Connection;
using C9Automation.BackEndApis.PortalApi;
using C9Automation.BackEndApis.Domain.Connection;
using C9Automation.Tools;
using DrariRia.Dto;
using VirtualCircuitInstance = C9Automation.BackEndApis.Domain.Connection.VirtualCircuitInstance;

namespace C9Automation.TestFixtures
{
    public class TraderIntercom : ITestFixture, IEquatable<TraderIntercom>
    {
        public FixtureType FixtureType { get; set; }
        public long? VcId { get; }
        public int? VcInstId { get; }
        public string C9RefNum { get; set; }
        public string ButtonLabel { get; }
        public List<TraderUser> Users { get; } = new List<TraderUser>();
        public List<TraderGroup> Groups { get; } = new List<TraderGroup>();

        /// <summary>
        /// Leaves VcId and VcInstId null, so fixtures built this way compare equal to each other
        /// under Equals.
        /// </summary>
        public TraderIntercom(string buttonLabel, TraderUser user)
        {
            this.ButtonLabel = buttonLabel;
            this.Users.Add(user);
        }

        public TraderIntercom(AnyConnection connection)
        {
            // Exact string check; any other connection type throws before any field is set.
            if (connection.ConnectionType != "intercom")
            {
                throw new Exception($"The connection {connection.ConnectionId} is not an intercom connection: {connection.ConnectionType}");
            }

            this.VcId = connection.ConnectionId;
            this.ButtonLabel = connection.NearEnd.ButtonLabel;
            this.VcInstId = connection.NearEnd.ConnectionInstanceId;
            // Only the near end is read; its user ids replace the list, each one resolved to a
            // user fixture.
            this.Users = connection.NearEnd.UserIds.Select(userId => TestFixtureService.GetUser(userId)).ToList();
        }

        public TraderIntercom(VirtualCircuitInstance virtualCircuitInstance)
        {
            // Users and Groups stay empty here.
            this.VcId = virtualCircuitInstance.VcId;
            this.VcInstId = virtualCircuitInstance.VcInstId;
            this.ButtonLabel = virtualCircuitInstance.ButtonLabel;
            this.C9RefNum = virtualCircuitInstance.C9RefNum;
        }

        public TraderIntercom(TraderUser user, IntercomConnectionDetails intercomDetails) : this(
            intercomDetails.ButtonLabel, user)
        {
            // The chained constructor has already added the given user, but Users is replaced
            // below by the users listed in the details, so that user stays only if it is among
            // them. Null lists in the details give empty lists.
            this.VcId = intercomDetails.VcId;
            this.VcInstId = intercomDetails.VcInstId;
            this.C9RefNum = intercomDetails.C9RefNum;
            this.Users = intercomDetails.AllUserOnIntercom == null ? new List<TraderUser>() : intercomDetails.AllUserOnIntercom.Select(userId => TestFixtureService.GetUser(userId)).ToList();
            this.Groups = intercomDetails.IntercomConnectionGroups == null ? new List<TraderGroup>() : intercomDetails.IntercomConnectionGroups.Select(groupInfo => TestFixtureService.GetGroup(groupInfo.GroupId.Value)).ToList();
        }

        public bool Equals(TraderIntercom other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;
            // Compares VcId only; two null ids count as equal.
            return this.VcId == other.VcId;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != this.GetType())
                return false;

            return this.Equals((TraderIntercom) obj);
        }

        public override int GetHashCode()
        {
            // A null VcId hashes to 0, consistent with Equals.
            return this.VcId.GetHashCode();
        }
        
    }

    public class TraderIntercomProfile : TestFixtureProfileOnPageWithButton<TraderIntercom, TraderIntercomProfile>
    {
        public TraderUser User { get; set; }
        public List<TraderUsers> UserRefs { get; private set; } = new List<TraderUsers>();
        public List<TraderGroups> GroupRefs { get; private set; } = new List<TraderGroups>();
        public string FarEndButtonLabel { get; private set; }

        /// <summary>
        /// User, FarEndButtonLabel and the reference lists are copied here.
        /// </summary>
        public override TestFixtureProfile<TraderIntercom, TraderIntercomProfile> Duplicate()
        {
            var duplicate = (TraderIntercomProfile) base.Duplicate();
            duplicate.User = this.User;
            duplicate.FarEndButtonLabel = this.FarEndButtonLabel;
            duplicate.UserRefs.AddRange(this.UserRefs);
            duplicate.GroupRefs.AddRange(this.GroupRefs);

            return duplicate;
        }

        /// <summary>
        /// Clears users and groups through SetParameter, then adds the
        /// given users, so users and groups are not meant to be combined by this call.
        /// </summary>
        public TraderIntercomProfile WithUsers(params TraderUsers[] userRefs)
        {
            return SetParameter(profile => { profile.UserRefs.Clear(); profile.GroupRefs.Clear(); })
                .AlsoWithUsers(userRefs);
        }

        public TraderIntercomProfile AlsoWithUsers(params TraderUsers[] userRefs)
        {
            return SetParameter(profile => { profile.UserRefs.AddRange(userRefs); });
        }

        /// <summary>
        /// Like WithUsers, this clears both users and groups first, so calling it after WithUsers
        /// drops those users; call AlsoWithUsers afterwards to have both.
        /// </summary>
        public TraderIntercomProfile WithGroups(params TraderGroups[] groupRefs)
        {
            return SetParameter(profile => { profile.UserRefs.Clear(); profile.GroupRefs.Clear(); })
                .AlsoWithGroups(groupRefs);
        }

        public TraderIntercomProfile AlsoWithGroups(params TraderGroups[] groupRefs)
        {
            return SetParameter(profile => { profile.GroupRefs.AddRange(groupRefs); });
        }

        public TraderIntercomProfile WithFarEndButtonLabel(string farEndButtonLabel)
        {
            return SetParameter(profile => { profile.FarEndButtonLabel = farEndButtonLabel; });
        }

        public CreateIntercomParameters ToCreateIntercomParameters()
        {
            // Aggregate with no seed throws on an empty sequence, hence the empty-string branches.
            // Each reference is resolved to its fixture id, and the ids are joined with commas;
            // e.g. users with ids 12 and 34 give "12,34". Sip and intercom mute exclusion are set
            // to false, and User and FarEndButtonLabel are not used here.
            return new CreateIntercomParameters(this.ButtonLabel)
            {
                Sip = false,
                IntercomMuteExcluded = false,
                InvitedUsers = this.UserRefs.Count == 0 ? string.Empty : this.UserRefs.Select((userRef) => TestFixtureService.GetUser(userRef).Id.ToString()).Aggregate((list, id) => list +","+ id),
                InvitedGroups = this.GroupRefs.Count == 0 ? string.Empty : this.GroupRefs.Select((groupRef) => TestFixtureService.GetGroup(groupRef).Id.ToString()).Aggregate((list, id) => list +","+ id)
            };
        }

        public List<TraderUser> ToUserList()
        {
            // Resolves the references anew on each call, keeping their order.
            return this.UserRefs.Select(TestFixtureService.GetUser).ToList();
        }

        public List<TraderGroup> ToGroupList()
        {
            return this.GroupRefs.Select(TestFixtureService.GetGroup).ToList();
        }
    }
}
