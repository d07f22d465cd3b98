/*
 * Names the kinds of intercom as an enum whose values count up from zero.
 */
namespace C9CallTypes.Intercom.Contracts
{
    /// <summary>
    /// Kind of intercom.
    /// </summary>
    public enum IntercomType
    {
        Standard,
        Dynamic,
        Sip,
        SipDynamicIntercom,
        Super,
        Direct,
        Volume,
        C9UserIntercom,
        AdHoc,
        DynamicGroup,
        /// <summary>
        /// None is 10, so a default IntercomType is Standard, not None.
        /// </summary>
        None,
        Multi,
        MultiPort,
        Multicast,
        TxOnly,
        StandardIntercom,
        AdHocIntercom
    }
}
