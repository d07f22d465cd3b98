/*
 * Describes a shout-down connection anchored on a near-end group, optionally toward a far-end
 * group and with a far-end button label. SetParameter changes these fields, and Duplicate copies
 * them on top of the base profile's copy. The group references are resolved through
 * TestFixtureService only when the reference data is built.
 */
using C9Automation.BackEndApis.Domain.Dto.Connections;
using C9Automation.Tools;

namespace C9Automation.TestFixtures
{
    public class TraderShoutDownProfile : TestFixtureProfileOnPageWithButton<TraderShoutDown, TraderShoutDownProfile>
    {
        public TraderUser User { get; set; }
        public TraderGroups? NearEndGroupRef { get; private set; }
        public TraderGroups? FarEndGroupRef { get; private set; }
        public string FarEndButtonLabel { get; private set; }

        public override TestFixtureProfile<TraderShoutDown, TraderShoutDownProfile> Duplicate()
        {
            var cloned = (TraderShoutDownProfile) base.Duplicate();
            cloned.User = User;
            cloned.NearEndGroupRef = NearEndGroupRef;
            cloned.FarEndGroupRef = FarEndGroupRef;
            cloned.FarEndButtonLabel = FarEndButtonLabel?.Duplicate();
            return cloned;
        }

        public TraderShoutDownProfile BetweenGroups(TraderGroups nearEndRef, TraderGroups farEndRef)
        {
            return SetParameter(profile =>
            {
                profile.NearEndGroupRef = nearEndRef;
                profile.FarEndGroupRef = farEndRef;
            });
        }

        /// <summary>
        /// Sets only the near-end group; any far-end group set earlier stays in place.
        /// </summary>
        public TraderShoutDownProfile InGroup(TraderGroups nearEndRef)
        {
            return SetParameter(profile => { profile.NearEndGroupRef = nearEndRef; });
        }

        public TraderShoutDownProfile WithFarEndButtonLabel(string farEndLabel)
        {
            return SetParameter(profile => { profile.FarEndButtonLabel = farEndLabel; });
        }

        /// <summary>
        /// NearEndGroupRef must be set, or .Value throws. ToGroupId is null when no far-end group
        /// is set, and the remaining flags and ids are fixed at false or null.
        /// </summary>
        public VirtualCircuitReferenceDataDto ToVirtualCircuitReferenceDataDto()
        {
            return new VirtualCircuitReferenceDataDto
            {
                VcType = VirtualCircuitType.ShoutDown,
                FromGroupId = TestFixtureService.GetGroup(NearEndGroupRef.Value).Id,
                FromButtonLabel = ButtonLabel,
                ToGroupId = FarEndGroupRef.HasValue ? TestFixtureService.GetGroup(FarEndGroupRef.Value).Id :
                    default(long?),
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
