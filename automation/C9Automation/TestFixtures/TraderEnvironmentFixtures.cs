/*
 * Holds the firms and CDT extensions known for an environment, keyed by their enum references.
 * They are built through chainable Add methods, each of which returns the same instance. A firm
 * must be added before any CDT extension that belongs to it, because the extension is constructed
 * with the stored TraderFirm object.
 */
using System.Collections.Generic;
using System.Linq;
using C9Automation.TestFixtures;

namespace C9Automation.TestFixtures
{
    public class TraderEnvironmentFixtures
    {
        public Dictionary<TraderFirms, TraderFirm> Firms { get; } = new Dictionary<TraderFirms, TraderFirm>();
        public Dictionary<TraderCdtExtensions, TraderCdtExtension> CdtExtensions = new Dictionary<TraderCdtExtensions, TraderCdtExtension>();

        internal TraderEnvironmentFixtures AddFirm(TraderFirms firmRef, long firmId)
        {
            if (Firms.ContainsKey(firmRef))
            {
                throw new System.Exception($"The firm key {firmRef} already exists");
            }

            // IDs must be unique as well, so a second key pointing at an existing firm's ID
            // throws.
            if (Firms.Any(firm => firm.Value.Id == firmId))
            {
                throw new System.Exception($"The firm with ID {firmId} already exists");
            }

            Firms.Add(firmRef, new TraderFirm(firmId));
            return this;
        }

        internal TraderEnvironmentFixtures AddCdtExtension(TraderCdtExtensions cdtExtensionRef, TraderFirms firmRef, long id)
        {
            if (!Firms.ContainsKey(firmRef))
            {
                throw new System.Exception($"The firm key {firmRef} does not exist");
            }

            if (CdtExtensions.ContainsKey(cdtExtensionRef))
            {
                throw new System.Exception($"The firm key {cdtExtensionRef} already exists");
            }

            if (CdtExtensions.Any(ext => ext.Value.Id == id))
            {
                throw new System.Exception($"The cdt extension with ID {id} already exists");
            }

            // The extension holds a reference to the same TraderFirm object stored in Firms.
            CdtExtensions.Add(cdtExtensionRef, new TraderCdtExtension(Firms[firmRef], id));
            return this;
        }
    }
}
