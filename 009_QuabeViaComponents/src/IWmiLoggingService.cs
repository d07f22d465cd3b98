/*
 * Contract for reporting a WMI query's lifecycle: its start, its completion with the collected
 * key/value results and error strings, or its failure with the exception and the query text.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace QuabeVia.Components
{
    public interface IWmiLoggingService
    {
        void WmiQueryStarted(object query);
        void WmiQueryCompleted(BlockingCollection<KeyValuePair<string, string>> wmiResults, BlockingCollection<string> wmiErrors, object query);
        void WmiQueryFailed(System.Exception e, string wmiQuery, object query);
    }
}
