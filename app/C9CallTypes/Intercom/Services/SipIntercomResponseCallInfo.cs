/*
 * A minimal intercom connection reference that carries only a settable C9RefNum and the intercom
 * call type, and reports false for call-well readiness.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.Intercom.Services
{
    public class SipIntercomResponseCallInfo : IConnectionUnderlying
    {
        public string C9RefNum { get; set; }
        public CallType CallType => CallType.Intercom;

        public bool GetIsReadyForCallWell()
        {
            return false;
        }
    }
}
