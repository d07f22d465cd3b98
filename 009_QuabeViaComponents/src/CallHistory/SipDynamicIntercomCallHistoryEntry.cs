/*
 * Call history entry for SIP dynamic intercom calls, whose redial and add actions depend on the
 * dynamic intercom service currently reporting Registered.
 */
using DrameNix.Common.Components.CallHistory;
using QuabeVia.Components.CallHistory;
using MineTra.Contracts;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Intercom.Contracts.Services;

namespace QuabeVia.Components.CallHistory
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

        public override CallType CallType => CallType.SipDynamicIntercom;

        public override bool HasAdd => true;
        /// <summary>
        /// The stored flag is combined with the live Registered value on every read, so setting it
        /// to true still reads false until the service reports Registered.
        /// </summary>
        public override bool CanAdd
        {
            get => _canAdd && _dynamicIntercomService.Registered;
            set => SetProperty(ref _canAdd, value);
        }
    }
}
