/*
 * Combines dial-pad, search, call-type and press-aware contracts into one appearance, plus a
 * settable InstanceId.
 */
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.ExtensionAppearances
{
    public interface IAppearance : IDialPadItem, IIdSpecific, ISearchResult, ICallType, IMultiActionSearchToggle, IUiButtonPressAware, IPendingAware
    {
        int InstanceId { get; set; }
    }
}
