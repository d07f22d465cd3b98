/*
 * Call-history entry for SIP dynamic intercom calls, whose redial and add actions depend on the
 * dynamic intercom service being registered.
 */
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.DialPadState.Models;


namespace C9CallTypes.Intercom.CallHistory
{
    public class SipDynamicIntercomCallHistoryEntry : CallHistoryEntryBase
    {
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private bool _canAdd;

        public SipDynamicIntercomCallHistoryEntry(IDynamicIntercomService dynamicIntercomService)
        {
            _dynamicIntercomService = dynamicIntercomService;
        }

        public override bool CanRedial => _dynamicIntercomService.Registered;

        public override CallType CallType => CallType.Intercom;

        public override bool HasAdd => true;

        /// <summary>
        /// Returns true only while the stored flag is set and the service is registered, so losing
        /// registration disables Add without clearing the flag.
        /// </summary>
        public override bool CanAdd
        {
            get => _canAdd && _dynamicIntercomService.Registered;
            set => SetProperty(ref _canAdd, value);
        }
    }
}
