/*
 * Routes each compliance request to a per-reference call object and lets subclasses decide how
 * calls are built and whether a request may start one. Process drops null requests and those
 * failing their sanity check, then looks up the call by C9ReferenceNumber. It either starts a new
 * call when none is tracked or the tracked one ended, or asks the live call whether the request
 * forces it to terminate. A forced termination can be followed by a replacement call that receives
 * the termination result. LogOn must run before Process, because it creates the dictionary Process
 * reads.
 */
namespace DrameNix.Common.Compliance
{
    using C9Logging.Contracts;
    using DrameNix.Common.Compliance;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Keeps at most one live call per DORBEDEX reference number; a new call replaces the entry when
    /// the old one ended or was force-terminated.
    /// </summary>
    public abstract class ComplianceServiceBase<TRequest, TState> : IComplianceService<TRequest, TState> where TRequest : IComplianceRequest<TState>
    {

        #region Members

        /// <summary>
        /// Keyed by C9ReferenceNumber; entries are overwritten, never removed, when a replacement
        /// call is created.
        /// </summary>
        protected Dictionary<string, IComplianceCall<TRequest, TState>> CallDictionary;

        #endregion

        #region Protected Abstract Members

        /// <summary>
        /// Builds the concrete call for a unique call id that the base class generates.
        /// </summary>
        protected abstract IComplianceCall<TRequest, TState> CreateCall(TRequest request, string ucid);

        protected abstract bool ShouldCreateCall(TRequest request);

        #endregion


        #region Methods

        public virtual void Process(TRequest request)
        {
            if (request == null || request.SanityCheckHasError())
            {
                return;
            }

            ComplianceCallTerminationResult<TRequest, TState> terminationResult = null;
            IComplianceCall<TRequest, TState> call;
            var hasCode = this.CallDictionary.TryGetValue(request.C9ReferenceNumber, out call);

            // An ended call is treated like a missing one, so the request may start a fresh call
            // under the same reference.
            if (!hasCode || call.IsEnded)
            {
                if (!ShouldCreateCall(request))
                {
                    return;
                }

                call = CreateCall(request);
                CallDictionary[request.C9ReferenceNumber] = call;
            }
            else
            {
                var forceTerminationReason = call.ShouldForceTerminate(request);
                if (forceTerminationReason != ComplianceForceTerminationReason.Undefined)
                {
                    // at this point we're in a situation, there was an existing call....
                    terminationResult = call.ForceTerminate(request, forceTerminationReason);

                    // .... but it's old, and the new call is starting here!
                    if (terminationResult.CompleteProcess || ! ShouldCreateCall(request))
                    {
                        // The request then reaches no call, and the terminated call stays in the
                        // dictionary.
                        return;
                    }

                    call = CreateCall(request);
                    CallDictionary[request.C9ReferenceNumber] = call;
                }
            }
            
            // terminationResult is non-null only when an existing call was force-terminated, so
            // the replacement call can see what ended the old one.
            call.Process(request, terminationResult);
        }

        public virtual void LogOn()
        {
            // Replaces the dictionary, so logging on again forgets all tracked calls.
            this.CallDictionary = new Dictionary<string, IComplianceCall<TRequest, TState>>();
        }

        protected virtual IComplianceCall<TRequest, TState> CreateCall(TRequest request)
        {
            // Format N gives 32 hex digits without hyphens; the id is registered with the gateway
            // only after the subclass has built the call.
            var newCallNumber = Guid.NewGuid().ToString("N");
            var result = CreateCall(request, newCallNumber);
            request.GatewayService.SetUiCallId(request.C9ReferenceNumber, newCallNumber, string.Empty);
            return result;
        }
        #endregion
    }
}
