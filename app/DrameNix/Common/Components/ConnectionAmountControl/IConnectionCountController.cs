/*
 * Declares a controller that reports, per CallType, whether a new connection can be added, using
 * the ResultStatus codes defined below. Callers read CanAddStatus or GetStatus and turn those
 * codes into text through the GetStatusMessage overloads and StatusToolTip. They can also ask
 * which call types or groups are possible for given group ids.
 */
using MineTra.Contracts;
using System.Collections.Generic;

namespace DrameNix.Common.Components.ConnectionAmountControl
{
    public interface IConnectionCountController
    {
        string GetStatusMessage(ResultStatus status);

        /// <summary>
        ///     0: can Add, other status are error.
        ///     Update timing:
        ///          login success, connect type added, button group added/deleted/change
        /// </summary>
        Dictionary<CallType, CompositeResultStatus> CanAddStatus { get; set; }

        Dictionary<ResultStatus, string> StatusToolTip { get; }
        void RefreshStatus();

        ResultStatus GetStatus(CallType callType, bool isInternal);

        /// <summary>
        /// These two overloads differ only in taking one target group id or a list of them.
        /// </summary>
        IEnumerable<CallType> GetPossibleConnectionTypesForCreation(IList<string> myGroupIds, string targetGroupId, bool isSameFirm);
        IEnumerable<CallType> GetPossibleConnectionTypesForCreation(IList<string> myGroupIds, IList<string> targetGroupIds, bool isSameFirm);
        string GetStatusMessage(CallType callType, bool isSameFirm);
        /// <summary>
        /// params lets callers pass any number of call types, including none, which arrives as an
        /// empty array.
        /// </summary>
        string GetStatusMessage(bool isSameFirm, params CallType[] callTypes);
        string GetWarningMessage(CallType callType);
        IEnumerable<string> GetPossibleTargetGroup(IList<string> myGroupIds, IList<string> targetGroupIds, CallType targetCallType);
        IEnumerable<string> GetPossibleFromGroup(IList<string> myGroupIds, string targetGroupId, CallType targetCallType);
        void OnLogin();
    }

    /// <summary>
    /// CanAdd is pinned to 0 and the rest count up from there, so NotLinkable is 1 and
    /// ExternalButtonLimitExceed is 8. Reordering members changes any stored or compared numbers.
    /// </summary>
    public enum ResultStatus
    {
        CanAdd = 0,
        NotLinkable,
        MaxButtonLimitExceeded,
        ShoutDownLimitExceeded,
        ShoutDownLimitExceededFirmLine,
        CannotGetData,
        NoAvailableSpace,
        ExternalShoutRingNotAllowed,
        ExternalButtonLimitExceed
    }
}
