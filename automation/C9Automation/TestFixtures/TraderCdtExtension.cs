/*
 * Represents a CDT extension in a firm as a test fixture, plus a profile that collects the
 * settings used when one is requested. A fixture is built either from a firm and id, or from a
 * CdtExtension record whose FirmId is resolved through TestFixtureService. Identity rests on Id
 * alone: equality and hashing ignore every other field. ToString prints the id, display name and
 * extension number for logs and assertion messages.
 */
using System;
using System.Text;

using C9Automation.BackEndApis.Domain.Cdt;
using C9Automation.Tools;

namespace C9Automation.TestFixtures
{
    public class TraderCdtExtension : ITestFixture, IEquatable<TraderCdtExtension>
    {
        public TraderCdtExtension(TraderFirm firm, long id)
        {
            Id = id;
            Firm = firm;
        }

        public FixtureType FixtureType { get; set; }

        public long Id { get; }

        public TraderFirm Firm { get; set; }

        public string DisplayName { get; set; }

        public string ExtensionNum { get; set; }

        public string DirectInwardDial { get; set; }

        public int LineAppearanceCount { get; set; }

        /// <summary>
        /// FirmId must have a value. The id passes through Convert.ToInt32 before widening to long,
        /// so an id outside int range throws instead of being stored.
        /// </summary>
        public TraderCdtExtension(CdtExtension extension) : this(TestFixtureService.GetFirm(extension.FirmId.Value),
             Convert.ToInt32(extension.Id))
        {
            DisplayName = extension.DisplayName;
            ExtensionNum = extension.ExtensionNum;
            LineAppearanceCount = extension.LineAppearance;
            DirectInwardDial = extension.DirectInwardDial;
        }

        /// <summary>
        /// Firm and Id are kept. The copy gets duplicated DisplayName and ExtensionNum, but
        /// DirectInwardDial and LineAppearanceCount fall back to null and 0.
        /// </summary>
        public TraderCdtExtension Duplicate()
        {
            return new TraderCdtExtension(Firm, Id)
            {
                DisplayName = DisplayName.Duplicate(),
                ExtensionNum = ExtensionNum.Duplicate(),
            };
        }

        public bool Equals(TraderCdtExtension other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Two instances with the same Id are equal even if their names or firms differ.
            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance with the same Id.
            if (obj.GetType() != GetType()) return false;
            return Equals((TraderCdtExtension)obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            // Each field is followed by a space, for example "Id=7 DisplayName=Desk
            // ExtensionNum=2001 " with its trailing space.
            var sb = new StringBuilder();
            sb.Append($"Id={Id} ");
            sb.Append($"DisplayName={DisplayName} ");
            sb.Append($"ExtensionNum={ExtensionNum} ");
            return sb.ToString();
        }
    }

    public class TraderCdtExtensionProfile : TestFixtureProfile<TraderCdtExtension, TraderCdtExtensionProfile>
    {
        /// <summary>
        /// A new profile asks for 12 line appearances unless WithLineAppearance changes it.
        /// </summary>
        public int LineAppearance { get; private set; } = 12;

        public string DisplayName { get; private set; }

        public int Aec { get; private set; }

        public int NoiseGate { get; private set; }

        public TraderFirm Firm { get; private set; }

        public override TestFixtureProfile<TraderCdtExtension, TraderCdtExtensionProfile>
             Duplicate()
        {
            // All five settings are copied. The copy refers to the same TraderFirm object rather
            // than a new one.
            return new TraderCdtExtensionProfile
            {
                DisplayName = DisplayName,
                LineAppearance = LineAppearance,
                Aec = Aec,
                NoiseGate = NoiseGate,
                Firm = Firm
            };
        }

        public TraderCdtExtensionProfile InFirm(TraderFirm firm) =>
             SetParameter(profile => profile.Firm = firm);

        public TraderCdtExtensionProfile WithDisplayName(string displayName) =>
             SetParameter(profile => profile.DisplayName = displayName);

        public TraderCdtExtensionProfile WithLineAppearance(int lineAppearance) =>
             SetParameter(profile => profile.LineAppearance = lineAppearance);

        public TraderCdtExtensionProfile WithAec(int aec) =>
             SetParameter(profile => profile.Aec = aec);

        public TraderCdtExtensionProfile WithNoiseGate(int noiseGate) =>
             SetParameter(profile => profile.NoiseGate = noiseGate);
    }
}
