/*
 * Links a user to a CDT extension as a test fixture, and provides a profile that builds the record
 * used to create such a link. The fixture holds the user, the extension and the link's own flags.
 * Its internal number, external number and line count are read live from the extension, so they
 * follow any later change to it. The profile gathers options through chained calls and, in
 * ToCdtUserExtension, turns them into a CdtUserExtension. Unset options there become fixed
 * defaults. ToItem gives the CDT page item used to place the link on a page.
 */
using System;

using C9Automation.Tools;
using DrariRia.Dto;

using DrameNix.Common.Automation;

namespace C9Automation.TestFixtures
{
    public class TraderCdtUserExtension : ITestFixture, IEquatable<TraderCdtUserExtension>
    {
        public TraderCdtUserExtension(int id, TraderUser user, TraderCdtExtension cdtExtension)
        {
            Id = id;
            User = user;
            CdtExtension = cdtExtension;
        }

        public FixtureType FixtureType { get; set; }

        public int Id { get; }

        public TraderUser User { get; }

        public TraderCdtExtension CdtExtension { get; }

        public string DisplayName { get; private set; }

        public string ButtonLabel { get; private set; }

        public string InternalNumber => CdtExtension?.ExtensionNum;

        public string ExternalNumber => CdtExtension?.DirectInwardDial;

        /// <summary>
        /// With no extension attached this reports 0. InternalNumber and ExternalNumber report null
        /// in that case.
        /// </summary>
        public int LineAppearanceCount => CdtExtension?.LineAppearanceCount ?? 0;

        public bool IsOutboundChannel { get; private set; }

        public bool IsPrimary { get; private set; }

        /// <summary>
        /// The record's Id must have a value and is narrowed to int. UserId and ExtensionId are
        /// cast and looked up through TestFixtureService, so those fixtures are resolved at
        /// construction time.
        /// </summary>
        public TraderCdtUserExtension(CdtUserExtension cdtUserExtension) :
             this((int)cdtUserExtension.Id.Value, TestFixtureService.GetUser((long)cdtUserExtension.UserId),
                  TestFixtureService.GetCdtExtension((int)cdtUserExtension.ExtensionId))
        {
            DisplayName = cdtUserExtension.DisplayName;
            ButtonLabel = cdtUserExtension.ButtonLabel;
            IsOutboundChannel = cdtUserExtension.IsOutbound;
            IsPrimary = cdtUserExtension.IsPrimary;
        }

        public bool Equals(TraderCdtUserExtension other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Equality and the hash below use only Id, so two links to different extensions with
            // the same Id compare equal.
            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((TraderCdtUserExtension)obj);
        }

        public override int GetHashCode()
        {
            return Id;
        }
    }

    public class TraderCdtUserExtensionProfile :
         TestFixtureProfileOnPage<TraderCdtUserExtension, TraderCdtUserExtensionProfile>
    {
        internal TraderUser User { get; set; }

        internal TraderCdtExtension Extension { get; set; }

        internal string ButtonLabel { get; set; }

        internal bool? IsOutboundChannel { get; private set; }

        internal bool? IsPrimary { get; private set; }

        internal bool? Divert { get; private set; }

        internal string DivertTarget { get; set; }

        internal int? RingToneVolume { get; set; }

        internal RingTone? RingTone { get; set; }

        internal RingCadence? RingCadence { get; set; }

        public override TestFixtureProfile<TraderCdtUserExtension, TraderCdtUserExtensionProfile>
             Duplicate()
        {
            // The base copy is cast to this profile type, so base.Duplicate must return a
            // TraderCdtUserExtensionProfile.
            var profile = (TraderCdtUserExtensionProfile)base.Duplicate();
            // The extension copy comes from TraderCdtExtension.Duplicate, which keeps its id,
            // firm, name and number but resets DirectInwardDial and LineAppearanceCount.
            profile.Extension = Extension?.Duplicate();
            profile.ButtonLabel = ButtonLabel?.Duplicate();
            profile.IsOutboundChannel = IsOutboundChannel;
            profile.IsPrimary = IsPrimary;
            profile.Divert = Divert;
            profile.DivertTarget = DivertTarget;

            return profile;
        }

        public TraderCdtUserExtensionProfile WithButtonLabel(string buttonLabel) =>
             SetParameter(profile => profile.ButtonLabel = buttonLabel);

        public TraderCdtUserExtensionProfile UsingCdtExtension(TraderCdtExtension extension) =>
             SetParameter(profile => profile.Extension = extension);

        /// <summary>
        /// Resolves the reference through TestFixtureService first, then goes through the same
        /// setter as the overload above.
        /// </summary>
        public TraderCdtUserExtensionProfile UsingCdtExtension(TraderCdtExtensions extRef) =>
             UsingCdtExtension(TestFixtureService.GetCdtExtension(extRef));

        public TraderCdtUserExtensionProfile AsPrimary(bool enable = true) =>
             SetParameter(profile => profile.IsPrimary = enable);

        public TraderCdtUserExtensionProfile NotAsPrimary() => AsPrimary(false);

        public TraderCdtUserExtensionProfile AsOutboundChannel(bool enable = true) =>
             SetParameter(profile => profile.IsOutboundChannel = enable);

        public TraderCdtUserExtensionProfile NotAsOutboundChannel() => AsOutboundChannel(false);

        /// <summary>
        /// Has the same effect as NotAsOutboundChannel: it only clears the outbound flag and leaves
        /// everything else unchanged.
        /// </summary>
        public TraderCdtUserExtensionProfile AsOnlyInboundChannel() => AsOutboundChannel(false);

        public TraderCdtUserExtensionProfile AsDivertable(bool enable = true) =>
             SetParameter(profile => profile.Divert = enable);

        public TraderCdtUserExtensionProfile NotAsDivertable() => AsDivertable(false);

        public TraderCdtUserExtensionProfile WithDivertedTarget(string divertTarget) =>
             SetParameter(profile => profile.DivertTarget = divertTarget);

        public TraderCdtUserExtensionProfile WithRingToneVolume(int ringToneVolume) =>
             SetParameter(profile => profile.RingToneVolume = ringToneVolume);

        public TraderCdtUserExtensionProfile WithRingTone(RingTone ringTone) =>
             SetParameter(profile => profile.RingTone = ringTone);

        public TraderCdtUserExtensionProfile WithRingCadence(RingCadence ringCadence) =>
             SetParameter(profile => profile.RingCadence = ringCadence);

        /// <summary>
        /// Builds the record that describes the link. An extension must have been chosen, otherwise
        /// this throws. Unset nullable options fall back as follows: primary, outbound and divert
        /// become false; ringtone becomes OldPhone; cadence becomes the enum's default; volume
        /// becomes 50. ButtonLabel supplies both DisplayName and ButtonLabel. DivertTarget is
        /// passed through even when null. User is not part of the record.
        /// </summary>
        internal CdtUserExtension ToCdtUserExtension()
        {
            if (Extension == null)
            {
                throw new Exception("Cannot create CdtUserExtension from <null>");
            }

            return new CdtUserExtension
            {
                ExtensionNumber = Extension.ExtensionNum,
                DisplayName = ButtonLabel,
                IsPrimary = IsPrimary.GetValueOrDefault(),
                IsOutbound = IsOutboundChannel.GetValueOrDefault(),
                ExtensionId = Extension.Id,
                Ringtone = RingTone.GetValueOrDefault(DrameNix.Common.Automation.RingTone.OldPhone)
                     .ToRingToneString(),
                RingCadence = RingCadence.GetValueOrDefault()
                     .ToRingCadenceString(),
                RingToneVolume = RingToneVolume.GetValueOrDefault(50),
                ButtonLabel = ButtonLabel,
                Divert = Divert.GetValueOrDefault(),
                DivertTarget = DivertTarget,
            };
        }

        /// <summary>
        /// Only the type and the caller's id are filled in. None of the profile's settings go into
        /// the page item.
        /// </summary>
        internal override Item ToItem(string itemId)
        {
            return new Item
            {
                Type = ItemType.CDT,
                ItemId = itemId,
            };
        }
    }
}
