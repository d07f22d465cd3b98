// Stands in for the fixture reference enums of C9Automation.TestFixtures (TraderFirms, TraderUsers, ...), which the parts
// name but do not hold: written from their callers, with the members they name (StaticTestFixtures).
namespace C9Automation.TestFixtures
{
    /// <summary>
    /// Without explicit values the members number from 0 in declared order, so FirmA is 0, FirmB is
    /// 1 and FirmC is 2.
    /// </summary>
    public enum TraderFirms
    {
        FirmA,
        FirmB,
        FirmC
    }

    /// <summary>
    /// This and the other member-less enums can hold only unnamed values, such as default, which is
    /// 0, or a cast such as (TraderUsers)3.
    /// </summary>
    public enum TraderUsers
    {
    }

    public enum TraderGroups
    {
    }

    public enum TraderContacts
    {
    }

    public enum TraderRingDowns
    {
    }

    public enum TraderShoutDowns
    {
    }

    public enum TraderGroupBroadcasts
    {
    }

    public enum TraderIntercoms
    {
    }

    public enum TraderHoots
    {
    }

    public enum TraderTvAudios
    {
    }

    /// <summary>
    /// Fifty members, numbered 0 to 49 in declared order, from CdtExtensionCdtSupervised1 at 0 to
    /// CdtExtensionIntercomUnsupervised1 at 49. Inserting or reordering a member shifts every later
    /// number, which changes any stored or cast value.
    /// </summary>
    public enum TraderCdtExtensions
    {
        CdtExtensionCdtSupervised1,
        CdtExtensionCdtSupervised2,
        CdtExtensionCdtSupervised3,
        CdtExtensionCdtSupervised4,
        CdtExtensionCdtSupervised5,
        CdtExtensionCdtSupervised6,
        CdtExtensionSdSupervised1,
        CdtExtensionSdSupervised2,
        CdtExtensionSdSupervised3,
        CdtExtensionRdSupervised1,
        CdtExtensionRdSupervised2,
        CdtExtensionRdSupervised3,
        CdtExtensionGbSupervised1,
        CdtExtensionGbSupervised2,
        CdtExtensionGbSupervised3,
        CdtExtensionHootSupervised1,
        CdtExtensionHootSupervised2,
        CdtExtensionHootSupervised3,
        CdtExtensionIntercomSupervised1,
        CdtExtensionIntercomSupervised2,
        CdtExtensionIntercomSupervised3,
        CdtExtensionMediaSupervised1,
        CdtExtensionMediaSupervised2,
        CdtExtensionMediaSupervised3,
        CdtExtensionMediaSupervised4,
        CdtExtensionMediaSupervised5,
        CdtExtensionMediaSupervised6,
        CdtExtensionSettingsSupervised1,
        CdtExtensionCallHistorySupervised1,
        CdtExtensionCallHistorySupervised2,
        CdtExtensionCallHistorySupervised3,
        CdtExtensionCallHistorySupervised4,
        CdtExtensionCallHistorySupervised5,
        CdtExtensionCallHistorySupervised6,
        /// <summary>
        /// The XExt1 members follow all the numbered supervised ones, so
        /// CdtExtensionCdtSupervisedXExt1 is 34.
        /// </summary>
        CdtExtensionCdtSupervisedXExt1,
        CdtExtensionSdSupervisedXExt1,
        CdtExtensionRdSupervisedXExt1,
        CdtExtensionGbSupervisedXExt1,
        CdtExtensionHootSupervisedXExt1,
        CdtExtensionIntercomSupervisedXExt1,
        /// <summary>
        /// Unsupervised members come last, starting at 40.
        /// </summary>
        CdtExtensionCdtUnsupervised1,
        CdtExtensionCdtUnsupervised2,
        CdtExtensionCdtUnsupervised3,
        CdtExtensionSdUnsupervised1,
        CdtExtensionSdUnsupervised2,
        CdtExtensionSdUnsupervised3,
        CdtExtensionRdUnsupervised1,
        CdtExtensionGbUnsupervised1,
        CdtExtensionHootUnsupervised1,
        CdtExtensionIntercomUnsupervised1
    }

    /// <summary>
    /// Also member-less, like the enums above, so only its default value 0 or a cast can be used.
    /// </summary>
    public enum TraderCdtUserExtensions
    {
    }
}
