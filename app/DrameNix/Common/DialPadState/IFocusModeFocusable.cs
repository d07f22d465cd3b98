/*
 * An item that reacts to focus mode: OnFocusChanged receives the active connection ids and returns
 * a FocusModeVolumeOutcome choosing its volume.
 */
using System.Collections.Generic;

namespace DrameNix.Common.DialPadState
{
    public interface IFocusModeFocusable : ICallType, IIdSpecific, IVolumeControl
    {
        FocusModeVolumeOutcome OnFocusChanged(bool isFocusMode, IList<string> currentActiveConnectionIds);
        bool FocusMode { get; }

        IList<string> CurrentActiveCallRefs { get; }

        int FocusModeVolume { get; }
    }
}
