/*
 * Loads the PBX domains from cached user preferences into a list of PbxDomain entries and returns
 * the first entry not marked as failed. Callers set Failed and Reachable on each entry. Reset
 * clears those flags on every entry so the whole list can be tried again, and Dispose empties the
 * list and drops LastTriedDomain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;

namespace C9CallTypes.Pbx.Services.ExtensionServices.Models
{
    /// <summary>
    /// Store the pbx domains retrieved from user preferences
    /// </summary>
    public class PbxDomain
    {
        public PbxDomain(string domain)
        {
            Domain = domain;
            Reachable = false;
        }

        public string Domain { get; }

        public bool Reachable { get; set; }

        public bool Failed { get; set; }

        public PbxDomainStatus Status { get; set; }

        public PingReply PingDomain()
        {
            var ping = new Ping();
            // Blocks the calling thread until a reply arrives or the 3000 ms timeout passes; a
            // host that cannot be resolved surfaces as a PingException from Send.
            return ping.Send(Domain, 3000);
        }

        public void Reset()
        {
            Failed = false;
            Reachable = false;
        }
    }

    public class PbxUserDomains : IDisposable
    {
        #region Constructor

        public PbxUserDomains(
            ITaskFactory taskFactory,
            IUserPreferenceCacheService userPreferenceCacheService)
        {
            _taskFactory = taskFactory;

            // The domain order follows the preference list, which decides which domain
            // GetUsableDomain returns first.
            Domains = userPreferenceCacheService
                .Pbx
                .Domains
                .Select(d => new PbxDomain(d))
                .ToList();
        }

        /// <summary>
        /// Gets the domains retrieved from user preferences.
        /// </summary>
        public List<PbxDomain> Domains { get; }

        /// <summary>
        /// Gets or sets the domain which was attempted last.
        /// </summary>
        public PbxDomain LastTriedDomain { get; set; }
        #endregion

        /// <summary>
        /// Gets the first domain that has not failed.
        /// </summary>
        public async Task<PbxDomain> GetUsableDomain(
            CancellationTokenSource cts)
        {
            // Returns null when every domain has failed or the list is empty, as it is after
            // Dispose.
            return Domains.FirstOrDefault( d => !d.Failed);
        }
        public void Reset()
        {
            // Clears Failed and Reachable on each domain but leaves Status and LastTriedDomain
            // unchanged.
            Domains.ForEach(d => d.Reset());
        }

        public void Dispose()
        {
            Domains.Clear();
            LastTriedDomain = null;
        }
        #region Fields

        readonly ITaskFactory _taskFactory;

        #endregion
    }
}
