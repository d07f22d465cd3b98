// Stands in for the log message that login, logoff and registration step results carry, which no
// part holds; written from its callers.
using System;

namespace DrameNix.Common
{
    /// <summary>
    /// What a step wants logged about its result, and at which level.
    /// </summary>
    public class LogMessage
    {
        public string Message { get; set; }

        public TraderLogLevel TraderLogLevel { get; set; }

        public Exception Exception { get; set; }
    }
}
