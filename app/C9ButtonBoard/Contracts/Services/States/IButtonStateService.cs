// Stands in for the key state store of the button board, as ButtonStateService (012) implements it.
using System.Collections.Generic;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using MineTra.Contracts;
using C9StateMachine;

namespace C9ButtonBoard.Contracts.Services.States
{
    /// <summary>
    /// Last drawn state of each trader and group key. The Update methods return true when a stored
    /// value changed.
    /// </summary>
    public interface IButtonStateService
    {
        /// <summary>
        /// Trader keys and group keys are kept in separate dictionaries, each with its own getter
        /// below.
        /// </summary>
        IDictionary<string, ITraderButtonStateCache> ButtonStates { get; }
        IDictionary<string, IGroupButtonStateCache> GroupStates { get; }
        /// <summary>
        /// The generic overload constrains T to IConnectionState and returns a cache typed to that
        /// state kind. The overload below returns the untyped cache.
        /// </summary>
        ITraderButtonStateCache<T> GetButtonStateCache<T>(string c9RefNum) where T : IConnectionState;
        ITraderButtonStateCache GetButtonStateCache(string c9RefNum);
        IGroupButtonStateCache GetGroupStateCache(string id);
        bool ShouldRenderActiveDynamicIcm(string c9ref);
        /// <summary>
        /// Unlike the board service's method of the same name, this takes no extensionId.
        /// </summary>
        bool UpdateCdtAppearance(string c9ref, IConnectionState state, IConnectionState previousState, string buttonLabel, int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isHoldRecall, bool isPrivate, string buttonContentString, bool boxedOn, bool joinedUnsupervisedViaOther);
        bool UpdateCdtSpeedDial(string c9ref, IConnectionState state, IConnectionState previousState, string buttonLabel, int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isHoldRecall, bool isPrivate, string buttonContentString, bool isRequesting, bool hasUnderlying, bool alwaysBoxOn);
        bool UpdateCdtBoxOn(string c9ref, IConnectionState state, IConnectionState previousState, string buttonLabel, int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isPrivate, string buttonContentString);
        /// <summary>
        /// isPrivate and isIcmMute default to false, so a call that leaves them out records both as
        /// off.
        /// </summary>
        bool UpdateButtonState(string c9ref, IConnectionState currentState, IConnectionState previousState, string label, int volume, AudioDeviceTarget device, bool isPriority, bool isPrivate = false, bool isIcmMute = false);
        /// <summary>
        /// It takes the same data as IButtonBoardService.UpdateGroup(groupRef, groupName, ptt), but
        /// in the order ref, ptt, label.
        /// </summary>
        bool UpdateGroupState(string c9ref, bool ptt, string label);
    }
}
