/*
 * Contract for a group button. It is a dial pad item that is also push-to-talk, device-aware,
 * latchable, hardware-press aware and invokable with InvokeMode. It holds the group's reference
 * and members, takes a set of buttons through UpdateMembers, and exposes its audio device manager
 * and user preference cache. It can also add and remove temporary box-on buttons and be set
 * offline or online.
 */
using DrameNix.Common.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.Group.Contracts
{
    public interface IGroupDialPadItem : IDialPadItem, IPushToTalk, IDeviceStatus, IConnectionUnderlying, IForceLatchable, IHardwareButtonPressAware, IInvokable<DrameNix.Common.DialPadState.InvokeMode>
    {

        string GroupRef { get; }
        ObservableCollection<IBroadcastGroupMember> Members { get; set; }
        IEnumerable<string> GetGroupMembers();
        void SetName(bool clear = false);
        void SetLatching();
        IAudioDeviceManager AudioDeviceManager { get; }
        void UpdateGroupPushToTalk(bool pushToTalk, MineTra.Contracts.AudioDeviceTarget device);
        void UpdateMembers(IEnumerable<IButtonDialPadItem> buttons);
        IUserPreferenceCacheService UserPreferenceCacheService { get;  }
        BroadcastGroupCode BroadcastGroupCode { get; }

        void RemoveTempBoxOnButton(IDialPadItem boxOnDialPadItem);
        void AddTempBoxOnButton(IDialPadItem boxOnDialPadItem);

        void SetOffline();
        void SetOnline();
    }
}
