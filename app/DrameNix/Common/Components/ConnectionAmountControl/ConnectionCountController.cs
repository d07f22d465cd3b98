/*
 * Tracks, for each call type, whether a new internal or external connection button may be added,
 * and turns those states into tooltip and warning text. The constructor seeds five call types with
 * NotLinkable. RefreshStatus recomputes each entry in place from the cached user's server buttons,
 * the pagination service's pending buttons, product-type limits and user preferences, then raises
 * a change notification. OnLogin must run before the status-message methods return any text,
 * because the tooltip map is built there. The creation helpers read only the ShoutDown and
 * RingDown entries to list allowed call types and candidate groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.ProductType;
using DrameNix.Contracts.Pagination;
using Prism.Mvvm;


namespace DrameNix.Common.Components.ConnectionAmountControl
{
    public class ConnectionCountController : BindableBase, IConnectionCountController
    {
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IPaginationService _paginationService;
        private readonly ITraderProductTypeService _traderProductTypeService;
        
        public ConnectionCountController(IUserInfoCacheService userInfoCacheService, IUserPreferenceCacheService userPreferenceCacheService, IPaginationService paginationService, ITraderProductTypeService traderProductTypeService)
        {
            _userInfoCacheService = userInfoCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _paginationService = paginationService;
            _traderProductTypeService = traderProductTypeService;
            // Only these five keys exist. GetStatus returns CannotGetData for any other call type,
            // while the methods that use the indexer throw for it.
            _canAddStatus = new Dictionary<CallType, CompositeResultStatus>
            {
                {CallType.Intercom, new CompositeResultStatus()},
                {CallType.ShoutDown, new CompositeResultStatus()},
                {CallType.RingDown, new CompositeResultStatus()},
                {CallType.Sharing, new CompositeResultStatus()},
                {CallType.TvAudio, new CompositeResultStatus()}
            };
        }
        /// <summary>
        /// The setter replaces the whole map and notifies. RefreshStatus instead mutates the
        /// existing CompositeResultStatus objects.
        /// </summary>
        private Dictionary<CallType, CompositeResultStatus> _canAddStatus;
        public Dictionary<CallType, CompositeResultStatus> CanAddStatus
        {
            get => _canAddStatus;
            set => SetProperty(ref _canAddStatus, value);
        }

        private Dictionary<ResultStatus, string> _statusToolTip;
        public Dictionary<ResultStatus, string> StatusToolTip
        {
            get => _statusToolTip;
            private set => SetProperty(ref _statusToolTip, value);
        }

        public string GetStatusMessage(ResultStatus status)
        {
            // Returns null when the map has not been built yet or when the status has no text, for
            // example CanAdd.
            return StatusToolTip?.ContainsKey(status) == true ? StatusToolTip[status] : null;
        }

        /// <summary>
        /// Interpolation captures the limit values at call time. Since OnLogin builds the map once,
        /// later changes to preferences or product type do not show until it runs again. The
        /// firm-line message uses the same fixed 128 as the check in GetCallTypeResultStatus.
        /// </summary>
        public Dictionary<ResultStatus, string> StatusToTooltipText()
        {
            return new Dictionary<ResultStatus, string>
            {
                { ResultStatus.NotLinkable, $"Subscriber limit reached for button."},
                { ResultStatus.ShoutDownLimitExceeded,  $"Limit of {_userPreferenceCacheService.General.MaxShoutDownButtons} shoutdown buttons reached. Delete one to add more."},
                { ResultStatus.ShoutDownLimitExceededFirmLine,  $"Limit of {128} shoutdown buttons reached. Delete one to add more."},
                { ResultStatus.MaxButtonLimitExceeded, $"Limit of {_userPreferenceCacheService.General.MaxButtons} buttons reached. Delete one to add more."},
                { ResultStatus.NoAvailableSpace, "You have no more available space on your pages. Please delete an existing button to make space for a new one."},
                { ResultStatus.ExternalShoutRingNotAllowed,  $"Subscription upgrade needed to add external shoutdown and ringdown buttons. Contact administrator."},
                { ResultStatus.ExternalButtonLimitExceed,  $"Limit of {_traderProductTypeService.CurrentProductType.MaxExternalShoutRingCount} external buttons reached. Delete one to add more, or contact your administrator to upgrade."}
            };
        }

        public void RefreshStatus()
        {
            foreach (var pair in CanAddStatus)
            {
                // Only the value objects change, not the dictionary, so enumerating while updating
                // is allowed.
                GetCallTypeResultStatus(pair.Key, pair.Value);
            }
            // The dictionary reference is unchanged, so SetProperty would not fire; this explicit
            // notification makes bindings re-read the statuses.
            RaisePropertyChanged(nameof(CanAddStatus));
        }

        public ResultStatus GetStatus(CallType callType, bool isInternal)
        {
            if (CanAddStatus.TryGetValue(callType, out var canAddStatus))
            {
                // isInternal selects the internal status; otherwise the external one is returned.
                return isInternal ? canAddStatus.InternalConnectionStatus : canAddStatus.ExternalConnectionStatus;
            }
            return ResultStatus.CannotGetData;
        }

        /// <summary>
        /// Lazy iterator that yields nothing when myGroupIds is empty. For the same firm it checks
        /// internal statuses, and RingDown is withheld only when the user's single group is the
        /// target. Example: my groups ["A"], target "A", both CanAdd gives only ShoutDown; target
        /// "B" gives ShoutDown and RingDown. For another firm, external statuses decide.
        /// </summary>
        public IEnumerable<CallType> GetPossibleConnectionTypesForCreation(IList<string> myGroupIds, string targetGroupId, bool isSameFirm)
        {
            if (myGroupIds.Any())
            {
                var shoutResult = CanAddStatus[CallType.ShoutDown];
                var ringResult = CanAddStatus[CallType.RingDown];
                if (isSameFirm)
                {
                    if (myGroupIds.Count == 1)
                    {
                        if (shoutResult.InternalConnectionStatus == ResultStatus.CanAdd)
                        {
                            yield return CallType.ShoutDown;
                        }
                        if (myGroupIds[0] != targetGroupId)
                        {
                            if (ringResult.InternalConnectionStatus == ResultStatus.CanAdd)
                            {
                                yield return CallType.RingDown;
                            }
                        }
                    }
                    else
                    {
                        if (shoutResult.InternalConnectionStatus == ResultStatus.CanAdd)
                        {
                            yield return CallType.ShoutDown;
                        }
                        if (ringResult.InternalConnectionStatus == ResultStatus.CanAdd)
                        {
                            yield return CallType.RingDown;
                        }
                    }
                }
                else
                {
                    if (shoutResult.ExternalConnectionStatus == ResultStatus.CanAdd)
                    {
                        yield return CallType.ShoutDown;
                    }
                    if (ringResult.ExternalConnectionStatus == ResultStatus.CanAdd)
                    {
                        yield return CallType.RingDown;
                    }
                }
            }
        }

        public IEnumerable<CallType> GetPossibleConnectionTypesForCreation(IList<string> myGroupIds, IList<string> targetGroupIds, bool isSameFirm)
        {
            // Unions the per-target results and removes duplicates. Example: my groups ["A"],
            // targets ["A","B"] yield ShoutDown, ShoutDown, RingDown, which becomes ShoutDown and
            // RingDown. Empty targets give an empty sequence.
            return targetGroupIds.SelectMany(ti =>
            {
                return GetPossibleConnectionTypesForCreation(myGroupIds, ti, isSameFirm);
            }).Distinct();
        }
        
        public string GetStatusMessage(CallType callType, bool isSameFirm)
        {
            // The indexer throws if callType is not a key in the current map.
            var status = _canAddStatus[callType];
            return isSameFirm ? GetStatusMessage(status.InternalConnectionStatus) : GetStatusMessage(status.ExternalConnectionStatus);
        }
        
        public string GetStatusMessage(bool isSameFirm, params CallType[] callTypes)
        {
            // Distinct keeps a single null for statuses without text, and Join renders it as empty
            // text. Null is returned only when no call types are passed.
            var msg = callTypes.Select(c => GetStatusMessage(c, isSameFirm)).Distinct().ToList();
            return msg.Any() ? string.Join(Environment.NewLine, msg) : null;
        }

        public string GetWarningMessage(CallType callType)
        {
            List<ButtonArr> currentServerButtons = _userInfoCacheService.Value?.ButtonArr.ToList();
            // Returns null when no user info is cached.
            if (_userInfoCacheService.Value == null || currentServerButtons == null)
            {
                return null;
            }
            var pendingButtons = _paginationService.GetPendingButtons().OfType<IPendingButton>().ToList();
            // Counts server buttons whose counterparty firm differs from the login firm and whose
            // VcType is one of the two listed values.
            int externalServer = (from b in currentServerButtons
                                  where b.CounterPartyFirmId != _userInfoCacheService.Value.LoginInfo.FirmId
                                  && (b.VcType == "sPK" || b.VcType == "sVC")
                                  select b).Count();
            // Pending buttons count as external when their FeFirmId differs from the login firm
            // and they are ShoutDown or RingDown.
            int externalPending = pendingButtons.Count(b => b.FeFirmId != _userInfoCacheService.Value.LoginInfo.FirmId
                                   && (b.CallType == CallType.ShoutDown || b.CallType == CallType.RingDown));
            // The hard limit is checked before the warning threshold, so its message wins.
            // Example: max 10, warning 8; 6 server plus 3 pending gives 9, which returns the
            // warning, and 10 returns the limit text. Other call types get null.
            if (callType == CallType.ShoutDown || callType == CallType.RingDown)
            {
                if (externalServer + externalPending >= _traderProductTypeService.CurrentProductType.MaxExternalShoutRingCount)
                {
                    return "You have reached the external button limit. " +
                    "To add more external connections, please reach out to your account manager or Firm Admin.";
                }
            }
            if (callType == CallType.ShoutDown || callType == CallType.RingDown)
            {
                if (externalServer + externalPending >= _traderProductTypeService.CurrentProductType.WarningExternalShoutRingCount)
                {
                    return "Approaching external button limit. Upgrade plan to add more buttons.";
                }
            }
            return null;
        }

        /// <summary>
        /// ShoutDown passes every target through. RingDown drops the user's own group only when the
        /// user has exactly one group; example: my groups ["A"], targets ["A","B"] yields "B".
        /// Other call types yield nothing.
        /// </summary>
        public IEnumerable<string> GetPossibleTargetGroup(IList<string> myGroupIds, IList<string> targetGroupIds, CallType targetCallType)
        {
            if (targetCallType == CallType.ShoutDown)
            {
                foreach (var item in targetGroupIds)
                {
                    yield return item;
                }
            }
            else if (targetCallType == CallType.RingDown)
            {
                if (myGroupIds.Count == 1)
                {
                    var myGroupId = myGroupIds.First();
                    foreach (var item in targetGroupIds)
                    {
                        if (item != myGroupId)
                        {
                            yield return item;
                        }
                    }
                }
                else
                {
                    foreach (var item in targetGroupIds)
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// ShoutDown passes every source group. RingDown drops the target group from the sources
        /// whatever their count. Other call types yield nothing.
        /// </summary>
        public IEnumerable<string> GetPossibleFromGroup(IList<string> fromGroupIds, string targetGroupId, CallType targetCallType)
        {
            if (targetCallType == CallType.ShoutDown)
            {
                foreach (var item in fromGroupIds)
                {
                    yield return item;
                }
            }
            else if (targetCallType == CallType.RingDown)
            {
                foreach (var item in fromGroupIds)
                {
                    if (targetGroupId != item)
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Writes both statuses into the given object. Later checks overwrite earlier ones, so the
        /// last failing check wins, in this order: external permission or limit, preference
        /// shoutdown limit, firm-line limit, page space, total buttons. Example: if the shoutdown
        /// limit and the total button limit are both reached, the result is MaxButtonLimitExceeded.
        /// </summary>
        private void GetCallTypeResultStatus(CallType callType, CompositeResultStatus compositeResultStatus)
        {
            List<ButtonArr> currentServerButtons = _userInfoCacheService.Value?.ButtonArr.ToList();
            if (_userInfoCacheService.Value == null || currentServerButtons == null)
            {
                compositeResultStatus.ExternalConnectionStatus = ResultStatus.CannotGetData;
                compositeResultStatus.InternalConnectionStatus = ResultStatus.CannotGetData;
                return;
            }
            // Reset to CanAdd on every refresh so that a failure from an earlier refresh does not
            // persist once counts drop.
            compositeResultStatus.InternalConnectionStatus = ResultStatus.CanAdd;
            compositeResultStatus.ExternalConnectionStatus = ResultStatus.CanAdd;
            var pendingButtons = _paginationService.GetPendingButtons().OfType<IPendingButton>().ToList();
            int externalServer = (from b in currentServerButtons
                    where b.CounterPartyFirmId != _userInfoCacheService.Value.LoginInfo.FirmId
                    && (b.VcType == "sPK" || b.VcType == "sVC")
                    select b).Count();
            int externalPending = pendingButtons.Count(b => b.FeFirmId != _userInfoCacheService.Value.LoginInfo.FirmId
                                                                      && (b.CallType == CallType.ShoutDown || b.CallType == CallType.RingDown));
            // These checks affect only the external status. A product type that disallows external
            // shoutdown and ringdown connections takes precedence over the count check.
            if (callType == CallType.ShoutDown || callType == CallType.RingDown)
            {
                if (!_traderProductTypeService.CurrentProductType.AllowCreateExternalShoutRingConnection)
                {
                    compositeResultStatus.ExternalConnectionStatus = ResultStatus.ExternalShoutRingNotAllowed;
                }
                else if (externalServer + externalPending >= _traderProductTypeService.CurrentProductType.MaxExternalShoutRingCount)
                {
                    compositeResultStatus.ExternalConnectionStatus = ResultStatus.ExternalButtonLimitExceed;
                }
            }
            if (callType == CallType.ShoutDown)
            {
                // Counts server buttons with VcType "sPK" plus pending ShoutDown buttons, internal
                // and external alike. Example: preference max 20 with 15 plus 5 reaches 20 and
                // trips the check.
                if (currentServerButtons.Count(b => b.VcType == "sPK") 
                    + pendingButtons.Count(p => p.CallType == CallType.ShoutDown) 
                    >= _userPreferenceCacheService.General.MaxShoutDownButtons)
                {
                    compositeResultStatus.ExternalConnectionStatus = ResultStatus.ShoutDownLimitExceeded;
                    compositeResultStatus.InternalConnectionStatus = ResultStatus.ShoutDownLimitExceeded;
                }
            }
            // Applies only when EnableFirmLine is set. It uses the fixed 128 threshold and
            // overrides the preference-based shoutdown status when both are reached.
            if (_userPreferenceCacheService.General.EnableFirmLine && callType == CallType.ShoutDown)
            {
                if (currentServerButtons.Count(b => b.VcType == "sPK")
                    + pendingButtons.Count(p => p.CallType == CallType.ShoutDown)
                    >= 128)
                {
                    compositeResultStatus.ExternalConnectionStatus = ResultStatus.ShoutDownLimitExceededFirmLine;
                    compositeResultStatus.InternalConnectionStatus = ResultStatus.ShoutDownLimitExceededFirmLine;
                }
            }
            // The page-space check applies to every call type.
            if (!_paginationService.CanAddButton())
            {
                compositeResultStatus.ExternalConnectionStatus = ResultStatus.NoAvailableSpace;
                compositeResultStatus.InternalConnectionStatus = ResultStatus.NoAvailableSpace;
            }
            // Uses greater-or-equal, so reaching exactly MaxButtons trips this check.
            // Example: max 50 with 50 saved plus pending does not pass.
            if (currentServerButtons.Count + pendingButtons.Count >= _userPreferenceCacheService.General.MaxButtons)
            {
                // This check counts all server and pending buttons regardless of type, and because
                // it runs last it overrides every earlier status.
                compositeResultStatus.ExternalConnectionStatus = ResultStatus.MaxButtonLimitExceeded;
                compositeResultStatus.InternalConnectionStatus = ResultStatus.MaxButtonLimitExceeded;
            }
        }

        public void OnLogin()
        {
            // Until this runs, StatusToolTip is null and every GetStatusMessage call returns null.
            StatusToolTip = StatusToTooltipText();
        }
    }

    /// <summary>
    /// Both statuses start as NotLinkable, so before the first RefreshStatus the creation helpers
    /// yield no call types.
    /// </summary>
    public class CompositeResultStatus
    {
        public CompositeResultStatus()
        {
            ExternalConnectionStatus = ResultStatus.NotLinkable;
            InternalConnectionStatus = ResultStatus.NotLinkable;
        }

        public ResultStatus ExternalConnectionStatus { get; set; }
        public ResultStatus InternalConnectionStatus { get; set; }
    }
}
