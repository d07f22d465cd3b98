using MineTra.Contracts.Gateway.Models;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace DrameNix.Common.Components.Gateway
{
    /// <summary>
    /// Information for the logged in user
    /// </summary>
    public class UserInfo : IUserInfo
    {
        /// <summary>
        /// User name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Session Id may be base64encoded more like a tokokeo
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// Sip Encrypted Password
        /// Generated from the firms hashseed and password
        /// </summary>
        public string SipEncryptedPassword { get; set; }

        /// <summary>
        /// The logged in users password
        /// </summary>
        public SecureString Password { get; set; }

        /// <summary>
        /// The user's login information
        /// </summary>
        public LoginInfo LoginInfo { get; set; }

        /// <summary>
        /// Stun Servers for the user
        /// </summary>
        public List<StunServer> StunServers { get; set; }

        /// <summary>
        /// The Stun Servers to be sending keep-alives to for the user's active call
        /// </summary>
        public List<StunServer> StunServersToProbe { get; set; }

        /// <summary>
        /// Neighbor Array
        /// </summary>
        public List<NeighborArr> NeighborArr { get; set; }

        /// <summary>
        /// Button Array
        /// </summary>
        public List<ButtonArr> ButtonArr { get; set; }

        /// <summary>
        /// List of Apis Endpoints
        /// </summary>
        public List<Apis> Apis { get; set; }
        
        /// <summary>
        /// Refresh and access tokens held as plain strings.
        /// </summary>
        public ApiToken ApiTokens { get; set; }

        /// <summary>
        /// Hoot information
        /// </summary>
        public HootInfo HootInfo { get; set; }

        public LogOffInfo LogOffInfo { get; set; }

        public StunTurn StunTurn { get; set; }

        public StunTurnDynamic StunTurnDynamic { get; set; }
        /// <summary>
        /// Backing field; set it through V3MigrationStatus so that V3MigrationRequired stays in
        /// step with it.
        /// </summary>
        private string _v3MigrationStatus;

        private const string V3MigrationStatusNone = "none";
        private const string V3MigrationStatusOutdated = "outdated";
        /// <summary>
        /// Setting this also recomputes V3MigrationRequired. Any value other than these two exact
        /// strings, including null, gives false.
        /// </summary>
        public string V3MigrationStatus
        {
            get => _v3MigrationStatus;
            set
            {
                _v3MigrationStatus = value;
                // The comparison is case-sensitive: "None" does not count as requiring migration.
                V3MigrationRequired = V3MigrationStatus == V3MigrationStatusNone || V3MigrationStatus == V3MigrationStatusOutdated;
            }
        }

        /// <summary>
        /// Derived only from V3MigrationStatus; it has no public setter.
        /// </summary>
        public bool V3MigrationRequired { get; private set; }

        public ReadOnlySettings ReadOnlySettings { get; set; }

        /// <summary>
        /// ICE (TURN probing) for all calls, as the back end's setup data gives it.
        /// </summary>
        public bool UseIceForVoice { get; set; }

        /// <summary>
        /// ICE (TURN probing) for hoot and holler calls only, as the back end's setup data gives it.
        /// </summary>
        public bool UseIceForHootAndHoler { get; set; }

        /// <summary>
        /// Throws a NullReferenceException if ReadOnlySettings has not been set. The comparison is
        /// case-sensitive.
        /// </summary>
        public bool IsCdtUnsupervisedConference => ReadOnlySettings.CdtConferenceType == "Unsupervised";

        /// <summary>
        /// Builds a space-prefixed list of host names, for example " a.host b.host". Throws if
        /// StunServers is null.
        /// </summary>
        public string StunServerInfo()
        {
            var stunServerListText = new System.Text.StringBuilder();

            foreach (var server in StunServers)
            {
                stunServerListText.Append(" " + server.Hostname);
            }

            return stunServerListText.ToString();
        }

        /// <summary>
        /// Exposes LoginInfo through its interface type.
        /// </summary>
        public ILoginInfo LoginInfoIface => LoginInfo;

        /// <summary>
        /// Returns 200 when the extended flag is set and 25 otherwise, including when LoginInfo is
        /// null.
        /// </summary>
        public int MaxButtonBoardPages()
        {
            var extended = LoginInfo?.Extended200PageBB ?? false;
            if (!extended)
            {
                return 25;
            }
            return 200;
        }
    }

    /// <summary>
    /// Login response envelope. The lowercase "data" name is kept because it matches the payload
    /// field.
    /// </summary>
    public class LoginResult
    {

        public int Status { get; set; }

        public string StatusMsg { get; set; }

        public IEnumerable<UserInfo> data { get; set; }

    }
    public class ApiToken
    {
        public string RefreshToken { get; set; }
        public string AccessToken { get; set; }
    }

    public class Apis
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
