/*
 * Declares one handler per request message that arrives over the named pipe. The requests cover
 * intercom calls and user subscriptions, button volume and mute, window visibility, audio devices
 * and notification device, auto-answer and do-not-disturb, login actions and the user JWT.
 */
using C9LocalController.Protocol;

namespace C9SymphonyIntegration
{
    public interface ISymphonyNamedPipeReceiver
    {
        IntercomStatusTracker IntercomStatusTracker { get; set; }
        void InvokeButton(InvokeButton invokeButton);
        void StartIntercom(StartIntercom startIntercom);
        void SubscribeIntercomUserState(SubscribeIntercomUserState subscribeIntercomUserState);
        void SetButtonVolume(SetButtonVolume setButtonVolume);
        void SetButtonIsMuted(SetButtonIsMuted setButtonIsMuted);
        void SetIntercomAudioDevice(SetIntercomAudioDevice setIntercomAudioDevice);
        /// <summary>
        /// ShowWindow, HideWindow, RefreshAudioDevices and the two query handlers are the only
        /// members given an ISymphonyNamedPipeSender argument; the receiver holds no sender of its
        /// own.
        /// </summary>
        void ShowWindow(ISymphonyNamedPipeSender symphonyNamedPipeSender);
        void HideWindow(ISymphonyNamedPipeSender symphonyNamedPipeSender);
        void SetIntercomAutoAnswer(SetIntercomAutoAnswer setIntercomAutoAnswer);
        void RefreshAudioDevices(RefreshAudioDevices refreshAudioDevices, ISymphonyNamedPipeSender symphonyNamedPipeSender);
        void SetIntercomDoNotDisturb(SetIntercomDoNotDisturb setIntercomDoNotDisturb);
        void SetUserJwt(SetUserJwt setUserJwt);
        void StartGroupIntercom(StartGroupIntercom startGroupIntercom);
        void AddUsersToIntercom(AddUsersToIntercom addUsersToIntercom);
        /// <summary>
        /// The query request is passed in alongside the sender, which is where
        /// QueryDynamicIntercomUsersReply is declared.
        /// </summary>
        void QueryIntercomUsers(QueryDynamicIntercomUsers requestQueryDynamicIntercomUsers, ISymphonyNamedPipeSender symphonyNamedPipeSender);
        void QueryIntercomUserStates(QueryIntercomUserStates requestQueryIntercomUserStates, ISymphonyNamedPipeSender symphonyNamedPipeSender);
        void InvokeLoginAction(LoginAction requestLoginAction);
        void TestIntercomAudioOutput();
        void SetNotificationDevice(SetNotificationDevice notificationDevice);
    }
}
