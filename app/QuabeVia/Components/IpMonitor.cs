/*
 * Tracks the IPv4 addresses of Wi-Fi and Ethernet adapters that are up, and writes adapter changes
 * to the log service as warnings. Start subscribes to the system's network-address-changed event
 * and then runs the same handler once to record the current state; OnLogOff unsubscribes. Each
 * time the handler runs, it builds the current address list for each adapter, compares it with the
 * list stored in _ipAddresses, and queues text lines in _logs. PublishLogs drains that queue.
 * Lines queued without a publish stay in _logs until the next publish, whether that comes from a
 * later change or a later Start.
 */
using C9Logging.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace QuabeVia.Components
{
    internal class IpMonitor : IIpMonitor
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Last published IPv4 addresses for each adapter name; an entry is removed once its
        /// adapter is no longer seen up.
        /// </summary>
        private readonly Dictionary<string, List<string>> _ipAddresses;
        /// <summary>
        /// Queue of formatted log lines waiting to be written by PublishLogs.
        /// </summary>
        private readonly List<string> _logs;

        public IpMonitor(ILogService logService)
        {
            _logService = logService;
            _ipAddresses = new Dictionary<string, List<string>>();
            _logs = new List<string>();
        }

        public void Start()
        {
            // Hook to network interface change events
            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;

            // Adapter change was not logged on restart after crash,
            // so publish whatever logs were published previously before shutdown,
            // after “trader-startup”
            if (_logs != null)
                PublishLogs();

            // Log current adapter info
            OnNetworkAddressChanged(null, null);
        }

        public void OnLogOff()
        {
            NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
        }

        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            var currentAdapters = new List<string>();
            // Round-trip local timestamp, shared by every line queued during this one pass.
            var log_time = DateTime.Now.ToString("o");

            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                        ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        // Adapters that are not up are skipped here, so they are missing from
                        // currentAdapters and are reported as Down below if they were stored.
                        if (ni.OperationalStatus != OperationalStatus.Up)
                            continue;

                        var name = ni.Name;
                        // restoring is true when the adapter is already stored; otherwise
                        // oldIpAddresses is null and ListsMatch returns false for it.
                        bool restoring = _ipAddresses.TryGetValue(name, out var oldIpAddresses);
                        var newIpAddresses = new List<string>();
                        currentAdapters.Add(name);

                        foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                var address = ip.Address.ToString();
                                // One line per address is queued on every pass, even when nothing
                                // changed, and it is written with the next publish.
                                _logs.Add($"AdapterChange Adapter=\"{name}\" Status=Up Ip=\"{address}\" Time={log_time}");
                                newIpAddresses.Add(address);
                            }
                        }

                        // Log if the adapter is new or renewed IP
                        var renewed = !ListsMatch(oldIpAddresses, newIpAddresses);
                        if (!restoring || renewed)
                        {
                            _logs.Add($"AdapterChange Adapter=\"{name}\" Status=Up Ip=\"{String.Join(", ", newIpAddresses)}\" Time={log_time}");
                            _ipAddresses[name] = newIpAddresses;
                            PublishLogs();
                        }
                    }
                }

                // Log disconnected adapters
                foreach (KeyValuePair<string, List<string>> pair in _ipAddresses.ToList())
                {
                    // ToList above snapshots the pairs so that entries can be removed from the
                    // dictionary inside this loop. Down lines are queued but not published in this
                    // pass.
                    if (!currentAdapters.Contains(pair.Key))
                    {
                        _logs.Add($"AdapterChange Adapter=\"{pair.Key}\" Status=Down Ip=\"{String.Join(", ", pair.Value)}\" Time={log_time}");
                        _ipAddresses.Remove(pair.Key);
                    }
                }
            }
            catch (NetworkInformationException n)
            {
                // Only NetworkInformationException is caught; the pass stops at that point and
                // whatever was already queued stays in _logs.
                _logService.Error(n, $"Network adapter error. Message={n.Message}");
            }
        }

        private void PublishLogs()
        {
            // Iterates over a copy because each line is removed from _logs while the loop runs.
            var publishedLogs = new List<string>(_logs);
            publishedLogs.ForEach(l =>
            {
                _logService.Warn(l);
                _logs.Remove(l);
            });
        }

        private bool ListsMatch<T>(List<T> list1, List<T> list2)
        {
            // The ?. comparison makes a null list differ from any non-null list; two nulls pass
            // this check, but the next check returns false.
            if (list1?.Count != list2?.Count)
                return false;

            if (list1 == null)
                return false;

            // Order is ignored, since each side's items only need to appear in the other: {a,b}
            // and {b,a} match.
            foreach (var item in list1)
            {
                if (list2.Find(i => i.Equals(item)) == null)
                    return false;
            }
            foreach (var item in list2)
            {
                if (list1.Find(i => i.Equals(item)) == null)
                    return false;
            }
            return true;
        }
    }
}
