using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using DrameNix.Common;

namespace C9CallTypes.Pbx.Services.ExtensionServices
{
    /// <summary>
    /// Implementation of the 
    /// <seealso cref="IPbxStepRegistrationResult" />
    /// Holds all information about the current
    /// registration to the domain of the list.
    /// <seealso cref="IPbxStepRegistrationResult" />
    /// </summary>
    public class PbxStepRegistrationResult
        : IPbxStepRegistrationResult
    {
        /// <summary>
        /// Starts as a failure so a step that never reaches one of the extension setters still
        /// reports Failed.
        /// </summary>
        public PbxStepRegistrationResult()
        {
            // LogMessage has a private setter, so this instance is the one the extension methods
            // fill in.
            LogMessage = new LogMessage();
            Result = PbxStepRegistrationResultCode.Failed;
            // Empty rather than null so callers can read or log it before any domain has been
            // tried.
            LastTriedDomain = string.Empty;
        }

        #region IPbxStepRegistrationResult Members

        public PbxStepRegistrationResultCode Result { get; set; }

        public string FailedReason { get; set; }

        public string Info { get; set; }

        public PbxStepResultLevel PbxStepResultLevel { get; set; }

        public bool Retry { get; set; }

        public LogMessage LogMessage { get; private set; }

        /// <summary>
        /// holds the last domain which was tested from the list.
        /// </summary>
        public string LastTriedDomain { get; set; }

        #endregion
    }
}
