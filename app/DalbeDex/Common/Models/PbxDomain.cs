/*
 * Tracks the PBX domains listed in the cached user preferences, each with its own Reachable and
 * Failed flags. PbxUserDomains builds one PbxDomain per configured name, and GetUsableDomain hands
 * out the first one not marked Failed. Reset clears the flags so every domain can be tried again.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.UserPreferences;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace DalbeDex.Common.Models
{
    public class PbxDomain
    {
        public PbxDomain(string domain)
        {
            Domain = domain;
        }

        public string Domain { get; }
        public bool Reachable { get; set; }
        public bool Failed { get; set; }

        public PingReply PingDomain()
        {
            var pingSender = new Ping();
            // Sends a synchronous ping with a 3000 ms timeout, blocking the caller until a reply
            // arrives or the timeout passes. A name that cannot be resolved surfaces as a
            // PingException.
            return pingSender.Send(Domain, 3000);
        }

        public void Reset()
        {
            Failed = false;
            Reachable = false;
        }
    }

    public class PbxUserDomains : IDisposable
    {
        private readonly ITaskFactory _taskFactory;

        public PbxUserDomains(ITaskFactory taskFactory, IUserPreferenceCacheService userPreferenceCacheService)
        {
            _taskFactory = taskFactory;
            // Domains keep the order of the preference list, which is the order GetUsableDomain
            // tries them in.
            Domains = userPreferenceCacheService.Pbx.Domains
                .Select(d => new PbxDomain(d))
                .ToList();
        }

        public List<PbxDomain> Domains { get; }
        public PbxDomain LastTriedDomain { get; set; }

        public async Task<PbxDomain> GetUsableDomain(CancellationTokenSource cts)
        {
            
            // Returns null when the list is empty or every domain has failed. Because Failed is
            // set from outside, marking the current domain Failed makes the next call return the
            // following one.
            return Domains.FirstOrDefault(d => !d.Failed);
        }

        public void Reset()
        {
            Domains.ForEach(d =>
            {
                d.Reset();
            });
        }

        public void Dispose()
        {
            // After disposal the list is empty, so GetUsableDomain returns null.
            Domains.Clear();
            LastTriedDomain = null;
        }
    }
}
