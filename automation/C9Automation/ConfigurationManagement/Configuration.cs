/*
 * Loads the automation JSON config and builds trader credentials from a user set claimed through
 * UserSetPool. The constructor sets the static InstanceGuid, which all instances share and each
 * new instance replaces, then runs Initialize. Initialize reads the settings and creates the pool,
 * which blocks until a free user set is found. It then flattens that set into TraderCredential
 * objects. The lookup methods search those credentials by username or identifier, or parse enum
 * names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Configuration;

using UserSetType = C9Automation.Configuration.UserSetType;

using CredIdentifier = C9Automation.Sessions.CredIdentifiers.CredIdentifier;

namespace C9Automation.ConfigurationManagement
{
    public class Configuration : IAutomationConfiguration
    {
        private IConfigurationRoot _config;

        public UserSetPool UserSetPool { get; set; }
        public static Guid InstanceGuid { get; set; }
        public TraderConfig TraderConfig { get; set; } = new TraderConfig();

        public UserSetType UserSetType { get; set; }

        public List<PortalAuditApiKey> ApiKeys { get; set; }

        public string UserSetJson { get; set; }

        public Configuration()
        {
            InstanceGuid = Guid.NewGuid();
            Debug.WriteLine($"{nameof(InstanceGuid)} {InstanceGuid}");
            Initialize();
        }

        public CredIdentifier GetCredIdentifier(string credIdentifier)
        {
            // This Enum.TryParse overload is case-sensitive, so the text must match a member name
            // exactly. Null or unknown text falls through to the exception.
            if (Enum.TryParse(credIdentifier, out CredIdentifier output))
            {
                return output;
            }
            throw new InvalidCastException("credIdentifier could not be cast to type CredIdentifier : " + $"{credIdentifier} ");
        }

        public UserSetType GetUserSetType(string userSetType)
        {
            if (Enum.TryParse(userSetType, out UserSetType output))
            {
                return output;
            }
            throw new InvalidCastException("userSetType could not be cast to type UserSetType : " + $"{userSetType} ");
        }

        public CredIdentifier GetCredIdentifierByUsername(string username)
        {
            // If a username appears more than once, the first match wins.
            var credRaw = TraderConfig.Credentials.FirstOrDefault(s => s.Username == username);
            if (credRaw == null)
            {
                throw new Exception("Username not found in credentials");
            }
            return credRaw.InstanceIdentifier;
        }

        public ITraderCredentials GetUserCredential(CredIdentifier credIdentifier)
        {
            // Returns null when no credential carries the identifier, unlike the username lookup,
            // which throws.
            return
                    TraderConfig.Credentials.FirstOrDefault(s => s.InstanceIdentifier == credIdentifier);
        }

        private Configuration Initialize()
        {
            LoadConfigurationJson();

            // Assigning StartupArgs runs the TraderConfig setter, which rejects argument strings
            // containing -u or -p.
            TraderConfig.TraderExePath = _config.GetSection("TraderExePath").Get<string>();
            TraderConfig.StartupArgs = _config.GetSection("StartupArgs").Get<string>();
            ApiKeys = _config.GetSection("ApiKeys").Get<List<PortalAuditApiKey>>() ?? new List<PortalAuditApiKey>();

            var userSetType = _config.GetSection("UserSetTypeEnum").Get<string>();
            // A missing UserSetTypeEnum key gives null, which TryParse rejects, so this throws.
            UserSetType = GetUserSetType(userSetType);
            // Must come after ApiKeys and UserSetType are set, because the pool's search reads
            // both from this object. This call does not return until a user set is found or an
            // exception is thrown.
            UserSetPool = new UserSetPool(this, UserSetType, TraderConfig.StartupArgs);
            // Runs after the pool exists because it reads the chosen user set from it.
            TraderConfig.Credentials = BuildTraderCredentials();
            return this;
        }

        /// <summary>
        /// Uses the first directory where the file exists: config under the working directory, then
        /// build/bin/Debug, otherwise the working directory itself. AddJsonFile is not marked
        /// optional here, so Build throws if the file is absent from the chosen base path.
        /// </summary>
        private void LoadConfigurationJson()
        {
            var configHelper = new ConfigurationBuilder();
            var configJson = "c9.automation.config.json";
            var configDevPath = Path.Combine(Environment.CurrentDirectory, "config");
            var configLocation = Path.Combine(Environment.CurrentDirectory, "build", "bin", "Debug");

            if (File.Exists(Path.Combine(configDevPath, configJson)))
            {
                configHelper.SetBasePath(configDevPath);
            }
            else if (File.Exists(Path.Combine(configLocation, configJson)))
            {
                configHelper.SetBasePath(configLocation);
            }
            else
            {
                configHelper.SetBasePath(Environment.CurrentDirectory);
            }

            _config = configHelper.AddJsonFile(configJson).Build();
        }

        /// <summary>
        /// Every user gets the password and firm id of its enclosing collection. The identifier is
        /// derived inside the TraderCredential Username setter.
        /// </summary>
        private List<ITraderCredentials> BuildTraderCredentials()
        {
            var currentUserSet = UserSetPool.ValidUserSetOnTaskCompletion();
            var traderCredentialsList = new List<ITraderCredentials>();
            foreach (var userCollection in currentUserSet.UserCollection)
            {
                foreach (var user in userCollection.Users)
                {
                    var traderUser = new TraderCredential();
                    traderUser.Username = user.Username;
                    traderUser.FirstName = user.FirstName;
                    traderUser.LastName = user.LastName;
                    traderUser.Password = userCollection.Password;
                    traderUser.FirmId = userCollection.FirmId;
                    traderCredentialsList.Add(traderUser);
                }
            }

            return traderCredentialsList;
        }
    }
}
