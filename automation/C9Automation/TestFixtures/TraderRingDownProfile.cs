/*
 * Describes a ring-down connection to create between a near-end group and an optional far-end
 * group. The groups are held as TraderGroups references and resolved through TestFixtureService
 * only when a back-end DTO is built. SetParameter changes the near-end and far-end groups and the
 * far-end button label, and Duplicate copies these fields on top of the base profile's copy.
 */
using C9Automation.BackEndApis.Domain.Dto.Connections;
using C9Automation.BackEndApis.ManagementApi.Domain.Connection;
using C9Automation.Tools;

namespace C9Automation.TestFixtures
{
    public class TraderRingDownProfile : TestFixtureProfileOnPageWithButton<TraderRingDown, TraderRingDownProfile>
    {
        public TraderUser User { get; set; }
        public TraderGroups? NearEndGroupRef { get; private set; }
        public TraderGroups? FarEndGroupRef { get; private set; }

        public string FarEndButtonLabel { get; private set; }

        /// <summary>
        /// User and the group references are copied as they are. The far-end label goes through the
        /// Duplicate extension, and a null label stays null.
        /// </summary>
        public override TestFixtureProfile<TraderRingDown, TraderRingDownProfile> Duplicate()
        {
            var cloned = (TraderRingDownProfile) base.Duplicate();
            cloned.User = User;
            cloned.NearEndGroupRef = NearEndGroupRef;
            cloned.FarEndGroupRef = FarEndGroupRef;
            cloned.FarEndButtonLabel = FarEndButtonLabel?.Duplicate();
            return cloned;
        }

        public TraderRingDownProfile BetweenGroups(TraderGroups nearEndRef, TraderGroups farEndRef)
        {
            return SetParameter(profile =>
            {
                profile.NearEndGroupRef = nearEndRef;
                profile.FarEndGroupRef = farEndRef;
            });
        }

        public TraderRingDownProfile WithFarEndButtonLabel(string farEndButtonLabel)
        {
            return SetParameter(profile => { profile.FarEndButtonLabel = farEndButtonLabel; });
        }

        /// <summary>
        /// NearEndGroupRef must be set, because .Value on an empty nullable throws
        /// InvalidOperationException. Each end resolves its group twice, once for the firm id and
        /// once for the group id. With no far-end group, FarEnd is null.
        /// </summary>
        public AddConnectionRequest ToAddConnectionRequest()
        {
            return new AddConnectionRequest
            {
                ConnectionType = ConnectionType.RingDown,
                NearEnd = new NearEndDto
                {
                    FirmId = (int) TestFixtureService.GetGroup(NearEndGroupRef.Value).Firm.Id,
                    GroupId = TestFixtureService.GetGroup(NearEndGroupRef.Value).Id,
                    ButtonLabel = ButtonLabel
                },
                FarEnd = !FarEndGroupRef.HasValue ? null : new FarEndDto
                {
                    FirmId = (int) TestFixtureService.GetGroup(FarEndGroupRef.Value).Firm.Id,
                    GroupId = TestFixtureService.GetGroup(FarEndGroupRef.Value).Id,
                    ButtonLabel = FarEndButtonLabel
                }
            };
        }

        /// <summary>
        /// Builds the same connection as reference data. ToGroupId is null when no far-end group is
        /// set, and the remaining flags and ids are fixed at false or null.
        /// </summary>
        public VirtualCircuitReferenceDataDto ToVirtualCircuitReferenceDataDto()
        {
            return new VirtualCircuitReferenceDataDto
            {
                VcType = VirtualCircuitType.RingDown,
                FromGroupId = TestFixtureService.GetGroup(NearEndGroupRef.Value).Id,
                FromButtonLabel = ButtonLabel,
                ToGroupId = FarEndGroupRef.HasValue ? TestFixtureService.GetGroup(FarEndGroupRef.Value).Id :
                    (long?) null,
                ToButtonLabel = FarEndButtonLabel,
                Sfu = false,
                ListenOnly = false,
                LegacyId = null,
                CircuitId = null,
                GlobalMuteExcluded = false
            };
        }
    }
}
