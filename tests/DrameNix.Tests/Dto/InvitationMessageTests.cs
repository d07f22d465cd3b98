/*
 * Checks that a group-to-group invitation round-trips through protobuf bytes. It also checks that
 * the generated descriptor types the circuit field with VirtualCircuitType.
 */
using DrariRia.Dto;
using DrariRia.Dto.Invitation;
using Google.Protobuf;
using Xunit;

namespace DrameNix.Tests.Dto
{
    public class InvitationMessageTests
    {
        [Fact]
        public void AGroupInvitationIsReadBackWithItsDataVersionAndCircuitType()
        {
            var invitation = new GroupToGroupInvitation { DataVersion = new DataVersion { DataVersionNumeric = 12 }, SubscribersCount = 3, CircuitType = VirtualCircuitType.Hoot };

            // Serializes with ToByteArray and reads the bytes back with the generated parser.
            var read = GroupToGroupInvitation.Parser.ParseFrom(invitation.ToByteArray());

            Assert.Equal(invitation, read);
            Assert.Equal(12, read.DataVersion.DataVersionNumeric);
            // The schema that InvitationReflection embeds types the field with the same enum.
            Assert.Same(InvitationReflection.Descriptor, GroupToGroupInvitation.Descriptor.File);
            // The field looked up by its number must map to the CLR enum VirtualCircuitType.
            Assert.Equal(typeof(VirtualCircuitType), GroupToGroupInvitation.Descriptor.FindFieldByNumber(GroupToGroupInvitation.CircuitTypeFieldNumber).EnumType.ClrType);
        }
    }
}
