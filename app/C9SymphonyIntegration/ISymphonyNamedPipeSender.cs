/*
 * Declares every message pushed to the named-pipe peer. These are a JWT request, intercom user
 * status, button updates and removals, login progress, product type, auto-answer mode, window
 * state, audio devices and device changes, do-not-disturb, input level, the notification device,
 * and replies to the two user queries.
 */
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9LocalController.Protocol;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.ProductType;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.ConstrainedExecution;
using AudioDeviceChangedInfo = DrameNix.Common.Components.Audio.AudioDeviceChangedInfo;

namespace C9SymphonyIntegration
{
    public interface ISymphonyNamedPipeSender
    {
        /// <summary>
        /// Returns nothing: UserSymphonyLoginStep calls this once, then polls
        /// ISymphonyCache.SymphonyToken every 500 ms until it is set or the login is cancelled.
        /// </summary>
        void SendJwtRequest();
        void SendIntercomUserStatus(IDynamicIntercomUser user);
        void SendButtonUpdates(IList<ButtonState> buttonStates);
        void SendButtonRemoval(ButtonState buttonState);
        void SendLoginProcess(LoginStateContext loginStateContext);
        void SendProductType(ProductType productType);
        void SendIntercomAutoAnswer(ReceiveCallMode receiveCallMode);
        /// <summary>
        /// Each reply takes the queryId of a query; only the user-list reply also carries a status
        /// code.
        /// </summary>
        void QueryDynamicIntercomUsersReply(int queryId, IEnumerable<IDynamicIntercomUser> users, int statusCode);
        void QueryIntercomUserStatesReply(int queryId, IEnumerable<IDynamicIntercomUser> users);
        void SendWindowState(bool isVisible);
        void SendAudioDevices(ObservableCollection<IWindowAudioDeviceAdapter> inputDevices, ObservableCollection<IWindowAudioDeviceAdapter> outputDevices);
        void SendDeviceChanged(AudioDeviceChangedInfo info);
        void SendIntercomDoNotDisturb(bool doNotDisturb);
        void SendIntercomAudioInputLevel();
        void SendNotificationDevice();
    }
}
