/*
 * Maps symbolic firm and CDT extension references to fixed back-end ids for four test
 * environments, then fetches the matching live objects through BackEndService. Initialize builds
 * the whole lookup table once, when the class is first used, and stores it in Environments. After
 * that the getters only read the table. Each public getter has two overloads: one takes an
 * explicit environment, and the other resolves the current environment from configuration at call
 * time and delegates to the first. A lookup goes from Environments[environment] to the firm or
 * extension entry and then to its Id, and only that id data is passed on to the back end.
 */
using C9Automation.BackEnd;
using System;
using System.Collections.Generic;

namespace C9Automation.TestFixtures
{
    /// <summary>
    /// Holds no mutable state of its own beyond the table built at type initialization, and all its
    /// members are static. Nothing fetched from the back end is cached here, so each getter call
    /// makes a fresh back-end request.
    /// </summary>
    public static class StaticTestFixtures
    {
        /// <summary>
        /// Resolves firmRef to the id registered for that environment, then asks the back end for
        /// that firm. For example, GetFirm(Qa2, FirmB) finds 82777 and fetches firm 82777.
        /// Environments is a Dictionary, so passing any environment other than Dev1, Dev2, Dev300
        /// or Qa2 makes its indexer throw KeyNotFoundException before the back end is reached.
        /// </summary>
        public static TraderFirm GetFirm(Configuration.Environment environment, TraderFirms firmRef)
        {
            // Callers receive the result of CloneWithoutDictionaries, not the object that
            // BackEndService.GetFirm returned. GetCdtExtension differs here: it returns the
            // back-end object as is.
            return BackEndService.GetFirm(Environments[environment].Firms[firmRef].Id).CloneWithoutDictionaries();
        }

        /// <summary>
        /// Uses whatever environment the configuration reports at the moment of the call. The same
        /// firmRef therefore maps to different ids depending on configuration: FirmA is 34224 on
        /// Dev1, 34288 on Dev2, 59075 on Dev300 and 82775 on Qa2.
        /// </summary>
        public static TraderFirm GetFirm(TraderFirms firmRef)
        {
            // GetEnvironment is evaluated before the two-argument overload runs, so the
            // environment is fixed for the whole of this one lookup.
            return GetFirm(GetEnvironment(), firmRef);
        }

        /// <summary>
        /// Looks up the extension entry for the given environment and fetches it from the back end
        /// using its owning firm together with its extension id. Dev1 registers no extensions at
        /// all, so only Dev2, Dev300 and Qa2 have entries that this lookup can find.
        /// </summary>
        public static TraderCdtExtension GetCdtExtension(Configuration.Environment environment, TraderCdtExtensions cdtExtensionRef)
        {
            // The Firm and the Id both come from the same registered entry. An extension is
            // therefore always requested under the firm it was registered with in Initialize. For
            // example, CdtSupervisedXExt1 on Dev2 is requested as FirmB with id 320, and on Qa2 as
            // FirmB with id 11715.
            return BackEndService.GetFirmCdtExtension(Environments[environment].CdtExtensions[cdtExtensionRef].Firm, Environments[environment].CdtExtensions[cdtExtensionRef].Id);
        }

        /// <summary>
        /// Delegates with the environment taken from configuration, so a ref registered in one
        /// environment but not in the configured one fails even when that ref exists elsewhere.
        /// </summary>
        public static TraderCdtExtension GetCdtExtension(TraderCdtExtensions cdtExtensionRef)
        {
            // As with GetFirm, the environment is read once here and the same value serves both
            // indexer accesses in the two-argument overload.
            return GetCdtExtension(GetEnvironment(), cdtExtensionRef);
        }

        /// <summary>
        /// Builds the table that maps each environment to its firm and extension ids. The ids are
        /// separate back-end records per environment, so the same reference has unrelated numbers
        /// across environments. Within one environment the ids need not follow the reference
        /// numbering, so each pair must be read individually rather than inferred from its
        /// neighbours.
        /// </summary>
        private static Dictionary<Configuration.Environment, TraderEnvironmentFixtures> Initialize()
        {
            // All four environment entries are created empty first, because each chain below
            // starts by indexing results and would throw KeyNotFoundException if its key were
            // missing. Adding a new environment needs both a key here and a chain below it.
            Dictionary<Configuration.Environment, TraderEnvironmentFixtures> results = new Dictionary<Configuration.Environment, TraderEnvironmentFixtures>()
            {
                { Configuration.Environment.Dev1, new TraderEnvironmentFixtures() },
                { Configuration.Environment.Dev2, new TraderEnvironmentFixtures() },
                { Configuration.Environment.Dev300, new TraderEnvironmentFixtures() },
                { Configuration.Environment.Qa2, new TraderEnvironmentFixtures() }
            };
            // Dev1 registers only FirmA and FirmB. It has no FirmC and no CDT extensions, so
            // fixtures for those references cannot be resolved on Dev1.
            results[Configuration.Environment.Dev1]
                .AddFirm(TraderFirms.FirmA, 34224)
                .AddFirm(TraderFirms.FirmB, 34225);
            // Dev2 registers three firms and then its extensions under them: FirmA owns the
            // supervised extensions, FirmB owns the XExt1 ones and FirmC owns the unsupervised
            // ones. The ids do not track the reference order. RdSupervised1 is 301 while
            // RdSupervised2 is 292, and IntercomSupervised1 is 302 while IntercomSupervised2 is
            // 300. The Add calls are chained, and each Add call is made on the value the previous
            // one returned.
            results[Configuration.Environment.Dev2]
                .AddFirm(TraderFirms.FirmA, 34288)
                .AddFirm(TraderFirms.FirmB, 34289)
                .AddFirm(TraderFirms.FirmC, 34290)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised1, TraderFirms.FirmA, 277)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised2, TraderFirms.FirmA, 278)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised3, TraderFirms.FirmA, 279)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised4, TraderFirms.FirmA, 286)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised5, TraderFirms.FirmA, 287)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised6, TraderFirms.FirmA, 288)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervised1, TraderFirms.FirmA, 289)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervised2, TraderFirms.FirmA, 290)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervised3, TraderFirms.FirmA, 291)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervised1, TraderFirms.FirmA, 301)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervised2, TraderFirms.FirmA, 292)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervised3, TraderFirms.FirmA, 293)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervised1, TraderFirms.FirmA, 294)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervised2, TraderFirms.FirmA, 295)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervised3, TraderFirms.FirmA, 296)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervised1, TraderFirms.FirmA, 297)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervised2, TraderFirms.FirmA, 298)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervised3, TraderFirms.FirmA, 299)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervised1, TraderFirms.FirmA, 302)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervised2, TraderFirms.FirmA, 300)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervised3, TraderFirms.FirmA, 303)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised1, TraderFirms.FirmA, 304)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised2, TraderFirms.FirmA, 305)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised3, TraderFirms.FirmA, 306)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised4, TraderFirms.FirmA, 307)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised5, TraderFirms.FirmA, 308)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised6, TraderFirms.FirmA, 309)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSettingsSupervised1, TraderFirms.FirmA, 330)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised1, TraderFirms.FirmA, 339)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised2, TraderFirms.FirmA, 340)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised3, TraderFirms.FirmA, 341)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised4, TraderFirms.FirmA, 342)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised5, TraderFirms.FirmA, 343)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised6, TraderFirms.FirmA, 344)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervisedXExt1, TraderFirms.FirmB, 320)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervisedXExt1, TraderFirms.FirmB, 321)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervisedXExt1, TraderFirms.FirmB, 322)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervisedXExt1, TraderFirms.FirmB, 323)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervisedXExt1, TraderFirms.FirmB, 324)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervisedXExt1, TraderFirms.FirmB, 325)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtUnsupervised1, TraderFirms.FirmC, 310)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtUnsupervised2, TraderFirms.FirmC, 335)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtUnsupervised3, TraderFirms.FirmC, 336)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdUnsupervised1, TraderFirms.FirmC, 311)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdUnsupervised2, TraderFirms.FirmC, 316)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdUnsupervised3, TraderFirms.FirmC, 317)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdUnsupervised1, TraderFirms.FirmC, 312)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbUnsupervised1, TraderFirms.FirmC, 313)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootUnsupervised1, TraderFirms.FirmC, 314)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomUnsupervised1, TraderFirms.FirmC, 315);
            // Dev300 uses the same firm and extension layout as Dev2, but for CdtUnsupervised it
            // registers only CdtUnsupervised1. CdtUnsupervised2 and CdtUnsupervised3 therefore
            // resolve on Dev2 and Qa2 but have no entry here. Its FirmC extensions run from 3673
            // to 3680, with SdUnsupervised2 and SdUnsupervised3 at the end as 3679 and 3680.
            results[Configuration.Environment.Dev300]
                .AddFirm(TraderFirms.FirmA, 59075)
                .AddFirm(TraderFirms.FirmB, 59076)
                .AddFirm(TraderFirms.FirmC, 59077)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised1, TraderFirms.FirmA, 3400)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised2, TraderFirms.FirmA, 3401)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised3, TraderFirms.FirmA, 3402)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised4, TraderFirms.FirmA, 3427)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised5, TraderFirms.FirmA, 3428)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised6, TraderFirms.FirmA, 3429)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervised1, TraderFirms.FirmA, 3430)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervised2, TraderFirms.FirmA, 3431)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervised3, TraderFirms.FirmA, 3432)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervised1, TraderFirms.FirmA, 3648)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervised2, TraderFirms.FirmA, 3649)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervised3, TraderFirms.FirmA, 3650)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervised1, TraderFirms.FirmA, 3651)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervised2, TraderFirms.FirmA, 3652)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervised3, TraderFirms.FirmA, 3653)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervised1, TraderFirms.FirmA, 3654)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervised2, TraderFirms.FirmA, 3655)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervised3, TraderFirms.FirmA, 3656)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervised1, TraderFirms.FirmA, 3657)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervised2, TraderFirms.FirmA, 3658)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervised3, TraderFirms.FirmA, 3659)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised1, TraderFirms.FirmA, 3660)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised2, TraderFirms.FirmA, 3661)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised3, TraderFirms.FirmA, 3662)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised4, TraderFirms.FirmA, 3663)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised5, TraderFirms.FirmA, 3664)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised6, TraderFirms.FirmA, 3665)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSettingsSupervised1, TraderFirms.FirmA, 3666)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised1, TraderFirms.FirmA, 4049)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised2, TraderFirms.FirmA, 4050)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised3, TraderFirms.FirmA, 4051)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised4, TraderFirms.FirmA, 4052)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised5, TraderFirms.FirmA, 4053)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised6, TraderFirms.FirmA, 4054)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervisedXExt1, TraderFirms.FirmB, 3667)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervisedXExt1, TraderFirms.FirmB, 3668)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervisedXExt1, TraderFirms.FirmB, 3669)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervisedXExt1, TraderFirms.FirmB, 3670)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervisedXExt1, TraderFirms.FirmB, 3671)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervisedXExt1, TraderFirms.FirmB, 3672)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtUnsupervised1, TraderFirms.FirmC, 3673)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdUnsupervised1, TraderFirms.FirmC, 3674)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdUnsupervised2, TraderFirms.FirmC, 3679)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdUnsupervised3, TraderFirms.FirmC, 3680)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdUnsupervised1, TraderFirms.FirmC, 3675)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbUnsupervised1, TraderFirms.FirmC, 3676)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootUnsupervised1, TraderFirms.FirmC, 3677)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomUnsupervised1, TraderFirms.FirmC, 3678);
            // Qa2 registers the same references as Dev2. Firm ids are not ordered by firm letter
            // here either: FirmB is 82777 and FirmC is 82776. CallHistorySupervised4 to
            // CallHistorySupervised6 jump to 13711 through 13713 after 13689 through 13691, and
            // GbUnsupervised1 is 11734 while the other FirmC ids cluster between 11725 and 11731.
            results[Configuration.Environment.Qa2]
                .AddFirm(TraderFirms.FirmA, 82775)
                .AddFirm(TraderFirms.FirmB, 82777)
                .AddFirm(TraderFirms.FirmC, 82776)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised1, TraderFirms.FirmA, 9292)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised2, TraderFirms.FirmA, 9293)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised3, TraderFirms.FirmA, 9294)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised4, TraderFirms.FirmA, 9621)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised5, TraderFirms.FirmA, 9622)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervised6, TraderFirms.FirmA, 9623)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervised1, TraderFirms.FirmA, 9624)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervised2, TraderFirms.FirmA, 9625)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervised3, TraderFirms.FirmA, 9626)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervised1, TraderFirms.FirmA, 11696)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervised2, TraderFirms.FirmA, 11697)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervised3, TraderFirms.FirmA, 11698)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervised1, TraderFirms.FirmA, 11699)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervised2, TraderFirms.FirmA, 11700)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervised3, TraderFirms.FirmA, 11701)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervised1, TraderFirms.FirmA, 11702)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervised2, TraderFirms.FirmA, 11703)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervised3, TraderFirms.FirmA, 11704)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervised1, TraderFirms.FirmA, 11705)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervised2, TraderFirms.FirmA, 11706)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervised3, TraderFirms.FirmA, 11707)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised1, TraderFirms.FirmA, 11708)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised2, TraderFirms.FirmA, 11709)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised3, TraderFirms.FirmA, 11710)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised4, TraderFirms.FirmA, 11711)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised5, TraderFirms.FirmA, 11712)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionMediaSupervised6, TraderFirms.FirmA, 11713)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSettingsSupervised1, TraderFirms.FirmA, 11714)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised1, TraderFirms.FirmA, 13689)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised2, TraderFirms.FirmA, 13690)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised3, TraderFirms.FirmA, 13691)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised4, TraderFirms.FirmA, 13711)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised5, TraderFirms.FirmA, 13712)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCallHistorySupervised6, TraderFirms.FirmA, 13713)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtSupervisedXExt1, TraderFirms.FirmB, 11715)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdSupervisedXExt1, TraderFirms.FirmB, 11716)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdSupervisedXExt1, TraderFirms.FirmB, 11717)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbSupervisedXExt1, TraderFirms.FirmB, 11718)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootSupervisedXExt1, TraderFirms.FirmB, 11719)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomSupervisedXExt1, TraderFirms.FirmB, 11720)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtUnsupervised1, TraderFirms.FirmC, 11725)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtUnsupervised2, TraderFirms.FirmC, 13445)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionCdtUnsupervised3, TraderFirms.FirmC, 13446)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdUnsupervised1, TraderFirms.FirmC, 11726)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdUnsupervised2, TraderFirms.FirmC, 11730)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionSdUnsupervised3, TraderFirms.FirmC, 11731)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionRdUnsupervised1, TraderFirms.FirmC, 11727)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionGbUnsupervised1, TraderFirms.FirmC, 11734)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionHootUnsupervised1, TraderFirms.FirmC, 11728)
                .AddCdtExtension(TraderCdtExtensions.CdtExtensionIntercomUnsupervised1, TraderFirms.FirmC, 11729);
            // The returned dictionary becomes the Environments table. No member of this class adds
            // to it or changes it afterwards, so every lookup sees exactly the entries built
            // above.
            return results;
        }

        /// <summary>
        /// Set by a static field initializer, so Initialize runs once, before the first member of
        /// the class is used, and every getter shares this one table. If Initialize threw, the
        /// runtime would report a TypeInitializationException on that access and on every later use
        /// of the class in the same process.
        /// </summary>
        private static readonly Dictionary<Configuration.Environment, TraderEnvironmentFixtures> Environments = Initialize();

        /// <summary>
        /// Reads the active environment from configuration on every call instead of storing it, so
        /// the single-argument getters always follow the current configured value.
        /// </summary>
        private static Configuration.Environment GetEnvironment()
        {
            // If the configured environment changes between two calls, the later call uses the new
            // environment's ids. It also needs that environment to be one of the four keys built
            // in Initialize.
            return Configuration.ConfigurationService.EnvironmentConfig.Environment;
        }
    }
}
