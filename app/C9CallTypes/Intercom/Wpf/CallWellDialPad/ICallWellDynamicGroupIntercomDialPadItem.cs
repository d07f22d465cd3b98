// Stands in for the dynamic group intercom call well dial pad contract that CallWellDynamicGroupIntercomDialPadItem implements; the dial pad service holds it as a call well dial pad item.
using DrameNix.Common.CallWell;

namespace C9CallTypes.Intercom.Wpf.CallWellDialPad
{
    public interface ICallWellDynamicGroupIntercomDialPadItem : ICallWellDialPadItem
    {
    }
}
