/*
 * Declares two redial entry points, each taking a call history entry and an InvokeSource.
 * OnSipIntercomRedial also takes a user service and returns a Task.
 */
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Common.DialPadState;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.CallHistory
{
    public interface ICallHistoryRedialService
    {
        void OnCdtRedial(ICallHistoryEntry entry, InvokeSource invokeSource);
        Task OnSipIntercomRedial(ICallHistoryEntry entry, IDynamicIntercomUserService dynamicIntercomUserService, InvokeSource invokeSource);
    }
}
