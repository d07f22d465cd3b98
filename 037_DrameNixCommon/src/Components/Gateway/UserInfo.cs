/*
 * Gathers what is known about the signed-in user: credentials, login info, servers, buttons,
 * neighbors, APIs, tokens and settings. A few values derived from those fields are computed here.
 */
using MineTra.Contracts.Gateway.Models;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;

namespace DrameNix.Common.Components.Gateway
{
    public class UserInfo
    {
        private const string V3MigrationStatusNone = "none";
        private const string V3MigrationStatusOutdated = "outdated";
        private string _v3MigrationStatus;
        public string UserName { get; set; }
        public string SessionId { get; set; }
        public string SipEncryptedPassword { get; set; }
        public SecureString Password { get; set; }
        public LoginInfo LoginInfo { get; set; }
        public List<StunServer> StunServers { get; set; }
        public List<NeighborArr> NeighborArr { get; set; }
        public List<ButtonArr> ButtonArr { get; set; }
        public List<Apis> Apis { get; set; }
        public ApiToken ApiTokens { get; set; }
        public HootInfo HootInfo { get; set; }
        public LogOffInfo LogOffInfo { get; set; }
        public StunTurn StunTurn { get; set; }
        public StunTurnDynamic StunTurnDynamic { get; set; }

        public string V3MigrationStatus
        {
            get => _v3MigrationStatus;
            set
            {
                _v3MigrationStatus = value;
                // Recomputed on every assignment. "none" or "outdated" gives true; any other
                // value, including null or a different casing, gives false. This setter is the
                // only writer of V3MigrationRequired.
                V3MigrationRequired = V3MigrationStatus == V3MigrationStatusNone || V3MigrationStatus == V3MigrationStatusOutdated;
            }
        } 
        public bool V3MigrationRequired { get; private set; }

        public ReadOnlySettings ReadOnlySettings { get; set; }
        /// <summary>
        /// Throws if ReadOnlySettings is null; the comparison is exact and case-sensitive.
        /// </summary>
        public bool IsCdtUnsupervisedConference => ReadOnlySettings.CdtConferenceType == "Unsupervised";

        public string StunServerInfo()
        {
            var stringBuilder = new StringBuilder();

            // Each hostname is prefixed with a space, so hosts a and b give " a b". An empty list
            // gives an empty string, and a null list throws.
            foreach (var stunServer in StunServers)
            {
                stringBuilder.Append(" " + stunServer.Hostname);
            }

            return stringBuilder.ToString();
        }

        public int MaxButtonBoardPages()
        {
            // A null LoginInfo counts as not extended and falls back to 25 pages; only an extended
            // flag of true gives 200.
            var extended = LoginInfo?.Extended200PageBB ?? false;
            if (!extended)
            {
                return 25;
            }
            return 200;
        }
    }
}
