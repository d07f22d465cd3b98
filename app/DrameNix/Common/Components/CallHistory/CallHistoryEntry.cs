
/*
 * Concrete call history entry whose CanAdd reports IsDynamicIntercom; assigning CanAdd has no
 * effect.
 */
namespace DrameNix.Common.Components.CallHistory
{
    public class CallHistoryEntry: CallHistoryEntryBase
    {
        public CallHistoryEntry()
        {
        }
        public override bool CanAdd
        {
            get
            {
                return IsDynamicIntercom;
            }
            set
            {
              
            }
        }
    }
}
