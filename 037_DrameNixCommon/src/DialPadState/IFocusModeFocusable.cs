/*
 * An item whose volume follows focus mode. OnFocusChanged receives the new mode and the active
 * connection ids and answers with a FocusModeVolumeOutcome.
 */
using System.Collections.Generic;

namespace DrameNix.Common.DialPadState
{
    public interface IFocusModeFocusable:IIdSpecific, IVolumeControl
    {
        FocusModeVolumeOutcome OnFocusChanged(bool isFocusMode, IList<string> currentActiveConnectionIds);
        bool FocusMode { get; }
        IList<string> CurrentActiveCallRefs { get; }
        int FocusModeVolume { get; }
    }
}
