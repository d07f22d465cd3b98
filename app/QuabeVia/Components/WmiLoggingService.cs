// Stands in for the WMI logging service, which is in no part: written from IWmiLoggingService and
// QuabeViaAutofacModuleWpf, which registers it; each call writes the query's progress to the trace.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;

namespace QuabeVia.Components
{
    public class WmiLoggingService : IWmiLoggingService
    {
        private readonly ILogService _logService;

        public WmiLoggingService(ILogService logService)
        {
            _logService = logService;
        }

        public void WmiQueryStarted(object query)
        {
            _logService.Trace($"WMI query started: {query}");
        }

        public void WmiQueryCompleted(BlockingCollection<KeyValuePair<string, string>> wmiResults, BlockingCollection<string> wmiErrors, object query)
        {
            _logService.Trace($"WMI query completed: {query}; results: {string.Join(", ", wmiResults.Select(r => $"{r.Key}={r.Value}"))}");
            if (wmiErrors.Count > 0)
            {
                _logService.Trace($"WMI query errors: {query}; {string.Join(", ", wmiErrors)}");
            }
        }

        public void WmiQueryFailed(Exception e, string wmiQuery, object query)
        {
            _logService.Trace(e, $"WMI query failed: {wmiQuery} ({query})");
        }
    }
}
