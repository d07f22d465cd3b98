/*
 * Two kinds of active call, pinned to the values 0 and 1.
 */
namespace DrameNix.Common.Automation {
    public enum ActiveCallType //Cdt->CDT, Pbx->PBX
    {
        Cdt = 0,
        Pbx = 1
    }
}
