/*
 * Lists the tabs the call history view model can show through VisibleTab.
 */
namespace QuabeVia.Components.CallHistory
{
    public enum CallHistoryTab
    {
        CallHistory, 
        CallForwarding,
        CdtCallForwarding
    }
}
