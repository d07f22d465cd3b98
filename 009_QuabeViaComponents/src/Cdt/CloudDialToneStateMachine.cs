/*
 * Lists cloud dial tone roles: normal, supervisor or peer on each leg, box-on, and unsupervised.
 */
namespace QuabeVia.Components.Cdt
{
    public enum CloudDialToneStateMachine
    {
        Normal,
        Leg1Supervisor,
        Leg2Supervisor,
        Leg1Peer,
        Leg2Peer,
        BoxOn,
        Unsupervised
    }
}
