/*
 * Do-not-disturb state for global, PBX and intercom, with login and logoff hooks and a bool event
 * for intercom. TogglePbxDnd is synchronous, while the other two toggles return a Task.
 */
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.Services
{
    public interface IDndService
    {
        event Action<bool> OnIntercomDndToggled;
        bool PbxDndEnabled { get; set; }
        bool GlobalDndOn { get; set; }
        bool PbxDndOn { get; set; }
        bool IntercomDndOn { get; set; }
        void OnLoginCompleted();
        void OnLogoff();
        void TogglePbxDnd();
        Task ToggleIntercomDnd();
        Task ToggleGlobalDnd();
    }
}
