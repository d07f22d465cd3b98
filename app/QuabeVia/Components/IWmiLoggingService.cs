using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace QuabeVia.Components
{
    /// <summary>
    /// Service to log WMI queries that let us know meta data about the host (desktop or laptop).
    /// We use this to capture power settings periodically in case clients set their power to
    /// power saving mode, which destroys trader performance.
    /// </summary>
    public interface IWmiLoggingService
    {
        /// <summary>
        /// Log WMI query started to the Trace as it might take a while since it goes across process boundaries.
        /// </summary>
        void WmiQueryStarted(object query);

        /// <summary>
        /// Log WMI query completed; put the result and any errors in the trace.
        /// </summary>
        void WmiQueryCompleted(
            BlockingCollection<KeyValuePair<string, string>> wmiResults,
            BlockingCollection<string> wmiErrors,
            object query);

        /// <summary>
        /// Log WMI query failed with an exception put the exception information in the Trace
        /// so you can debug unforeseen issues the clients may have that is blocking power queries.
        /// </summary>
        void WmiQueryFailed(Exception e, string wmiQuery, object query);
    }
}
