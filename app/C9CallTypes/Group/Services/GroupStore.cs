/*
 * Holds the fixed set of broadcast groups. The constructor builds eight group models up front,
 * each handed the shared services and this store, and registers each with cloud storage when that
 * exists. SetupBroadcastGroups refreshes every group's name and latching and rebuilds its members
 * from the button store's current buttons. Clear resets every group's latch and push-to-talk flags
 * and refreshes name and latching, but leaves members as they were.
 */
using System.Collections.Generic;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using Prism.Mvvm;
using C9CallTypes.Group.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Services;
using C9CloudHub.Contracts.Services;
using C9ButtonBoard.Contracts.Services;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.RestCall;
using C9CallTypes.Group.Utility;

namespace C9CallTypes.Group.Services
{
    public class GroupStore : BindableBase, IGroupStore
    {
        private IList<IGroupDialPadItem> _groups;
        private readonly IButtonStore _buttonStore;
       
        public GroupStore(ILogService logService,
            IAudioDeviceManager audioDeviceManager,
            IGatewayService gatewayService,
            IButtonBoardService buttonBoardService,
            IButtonStore buttonStore,
            IUserPreferenceCacheService userPreferenceCacheService,
            IDialogService dialogService,
            INotificationService notificationService,
            IProtobufService protobufService,
            ICloudHubService cloudHubService,
            IUIClickModeService uiClickModeService,
            IFunctionKeyService functionKeyService
            )
        {
            _buttonStore = buttonStore;
            _groups = new List<IGroupDialPadItem>();

            // Counting from 1 lets i give both the ref and the code, e.g. 3 becomes "G3" and
            // (BroadcastGroupCode)3.
            for (int i = 1; i <= 8; i++)
            {
                var item = new GroupModel(logService, audioDeviceManager, gatewayService, buttonBoardService, buttonStore, this, userPreferenceCacheService, i.ToString().ToGroupRef(), dialogService, notificationService, protobufService, cloudHubService, uiClickModeService, functionKeyService);
                item.BroadcastGroupCode = (BroadcastGroupCode)i;

                // Adds straight into the list, so no property change is raised per group.
                Groups.Add(item);

                // When cloud storage is absent, the group is only kept in this list.
                if (cloudHubService.Storage != null)
                    cloudHubService.Storage.UpdateGroupItem(item);
            }
        }


        public IList<IGroupDialPadItem> Groups
        {
            get
            {
                return _groups;
            }
            private set
            {
                SetProperty(ref _groups, value);
            }
        }

        

        public void SetupBroadcastGroups()
        {
            foreach (var item in Groups)
            {
                item.SetName(false);
                item.SetLatching();
                item.UpdateMembers(_buttonStore.Buttons);
            }
        }

        public void Clear()
        {
            foreach (var item in _groups)
            {
                // Both flags are cleared before SetName and SetLatching are called, so those calls
                // see the reset state.
                item.ForceLatched = false;
                item.PushToTalk = false;
                item.SetName(false);
                item.SetLatching();
            }
        }

        
        
     }
}
