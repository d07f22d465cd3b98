/*
 * Represents a ringdown or shoutdown connection between trader groups as a test fixture, built
 * from any of three backend shapes. The first two constructors resolve each end's group id through
 * TestFixtureService.GetGroup and record that end's button label and instance id. The far end is
 * null when the source has none. Equality and the hash code rest on VcId alone, so fixtures for
 * the same circuit built from different sources compare equal.
 */
using System;
using C9Automation.BackEndApis.ManagementApi;
using C9Automation.BackEndApis.ManagementApi.Domain.Connection;
using C9Automation.BackEndApis.Domain;
using C9Automation.BackEndApis.Domain.Connection;
using C9Automation.BackEndApis.Domain.Dto.Connections;
using C9Automation.Tools;
using DrariRia;
using DrariRia.Dto;


namespace C9Automation.TestFixtures
{
    /// <summary>
    /// One side of a group connection: the group, plus the button label and circuit instance id it
    /// has at that side.
    /// </summary>
    public class GroupEnd
    {
        public GroupEnd(TraderGroup group)
        {
            Group = group;
        }

        public TraderGroup Group { get; }
        public string ButtonLabel { get; set; }
        public int? VcInstId { get; set; }
    }


    public class TraderGroupConnection : ITestFixture, IEquatable<TraderGroupConnection>
    {
        public FixtureType FixtureType { get; set; }
        public long? VcId { get; }
        public string C9RefNum { get; }
        public GroupEnd NearEnd { get; set; }
        public GroupEnd FarEnd { get; set; }

        public string ButtonLabel => NearEnd.ButtonLabel;

        public TraderGroupConnection(ConnectionView connectionView)
        {
            VcId = connectionView.VcId;
            C9RefNum = connectionView.C9RefNum;
            // GroupId.Value throws InvalidOperationException when the near end carries no group
            // id.
            NearEnd = new GroupEnd(TestFixtureService.GetGroup(connectionView.NearEnd.GroupId.Value))
            {
                ButtonLabel = connectionView.NearEnd.ButtonLabel,
                VcInstId = connectionView.NearEnd.VcInstId
            };
            FarEnd = connectionView.FarEnd != null ? new GroupEnd(TestFixtureService.GetGroup(connectionView.FarEnd.GroupId.Value))
            {
                ButtonLabel = connectionView.FarEnd.ButtonLabel,
                VcInstId = connectionView.FarEnd.VcInstId
            } : null;
        }

        public TraderGroupConnection(AnyConnection connection)
        {
            // The type check is an exact, case-sensitive string comparison; anything other than
            // "ringdown" or "shoutdown" throws before any field is set.
            if (connection.ConnectionType != "ringdown" && connection.ConnectionType != "shoutdown")
            {
                throw new Exception($"Connection {connection.ConnectionId} is not a group connection: {connection.ConnectionType}");
            }

            VcId = connection.ConnectionId;
            C9RefNum = connection.ConnectionNumber;
            NearEnd = new GroupEnd(TestFixtureService.GetGroup(connection.NearEnd.GroupId.Value))
            {
                ButtonLabel = connection.NearEnd.ButtonLabel,
                VcInstId = connection.NearEnd.ConnectionInstanceId
            };
            // default(GroupEnd) is null, matching how the ConnectionView constructor handles a
            // missing far end.
            FarEnd = connection.FarEnd != null ? new GroupEnd(TestFixtureService.GetGroup(connection.FarEnd.GroupId.Value))
            {
                ButtonLabel = connection.FarEnd.ButtonLabel,
                VcInstId = connection.FarEnd.ConnectionInstanceId
            } : default(GroupEnd);
        }

        /// <summary>
        /// Sets only VcId, from the circuit id; the ends and reference
        /// number stay null.
        /// </summary>
        public TraderGroupConnection(ConnectionSearchViewWithType connection)
        {
            // Checks the enum circuit type here, where the AnyConnection overload checks string
            // names; any other type throws before VcId is set.
            if (connection.VcType != global::C9Automation.BackEndApis.Domain.Dto.Connections.VirtualCircuitType.RingDown && connection.VcType != global::C9Automation.BackEndApis.Domain.Dto.Connections.VirtualCircuitType.ShoutDown)
            {
                throw new Exception($"Connection {connection.VcId} is not a group connection: {connection.VcType}");
            }
            this.VcId = connection.VcId;
        }

        public string ButtonLabelForGroup(TraderGroup group)
        {
            // The near end is checked first, so if both ends hold the same group, the near end's
            // label is returned; a group at neither end throws.
            if (this.NearEnd != null && this.NearEnd.Group.Equals(group))
            {
                return this.NearEnd.ButtonLabel;
            }

            if (this.FarEnd != null && this.FarEnd.Group.Equals(group))
            {
                return this.FarEnd.ButtonLabel;
            }

            throw new Exception("Group " + group.Name + " is not a party for this connection");

        }
        public string ButtonLabelForGroup(TraderGroups groupRef)
        {
            // Resolves the group reference to its fixture and defers to the overload above.
            return this.ButtonLabelForGroup(TestFixtureService.GetGroup(groupRef));
        }

        public bool Equals(TraderGroupConnection other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Compares only the circuit id; two connections whose VcId are both null also count as
            // equal, since the lifted == treats two nulls as equal.
            return this.VcId == other.VcId;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The exact runtime type must match, so an instance of a derived class never equals a
            // TraderGroupConnection here.
            if (obj.GetType() != this.GetType())
                return false;

            return this.Equals((TraderGroupConnection) obj);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals: a null VcId hashes to 0.
            return this.VcId.GetHashCode();
        }
    }
}
