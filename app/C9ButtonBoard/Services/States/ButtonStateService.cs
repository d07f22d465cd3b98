/*
 * Keeps the last rendered state of each trader button and each button group, keyed by reference
 * string, and reports whether an update changed anything. Each Update method looks up the cache,
 * casts it to the type it expects, compares every incoming value with the cached one, then
 * overwrites all of them and returns true if any differed. A missing cache, or a cache of another
 * subtype for the cloud-dial-tone variants, is logged as a warning and returns false without
 * storing anything. The lookup methods return null rather than throwing for unknown keys.
 */
using System.Collections.Generic;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services.States;
using C9ButtonBoard.Elements.Buttons.Cache;
using C9Logging.Contracts;
using MineTra.Contracts;
using C9StateMachine;

namespace C9ButtonBoard.Services.States
{
    public class ButtonStateService : IButtonStateService
    {
        private readonly ILogService _logService;

        /// <summary>
        /// No method here adds entries, so every lookup and update depends on an entry already
        /// existing under the button's reference.
        /// </summary>
        public IDictionary<string, ITraderButtonStateCache> ButtonStates { get; } = new Dictionary<string, ITraderButtonStateCache>();
        
        public IDictionary<string, IGroupButtonStateCache> GroupStates { get; } = new Dictionary<string, IGroupButtonStateCache>();

        public ButtonStateService(ILogService logService)
        {
            _logService = logService;
        }
        
        public ITraderButtonStateCache<T> GetButtonStateCache<T>(string c9RefNum) where T : IConnectionState
        {
            if (!ButtonStates.ContainsKey(c9RefNum))
            {
                return null;
            }
            // The as cast returns null when the stored cache is not a TraderButtonStateCache of
            // this exact T, the same result a missing key gives.
            return ButtonStates[c9RefNum] as TraderButtonStateCache<T>;
        }

        public ITraderButtonStateCache GetButtonStateCache(string c9RefNum)
        {
            if (!ButtonStates.ContainsKey(c9RefNum))
            {
                return null;
            }
            
            return ButtonStates[c9RefNum];
        }

        /// <summary>
        /// Same null-for-missing contract as the button lookups, applied to GroupStates.
        /// </summary>
        public IGroupButtonStateCache GetGroupStateCache(string id)
        {
            if (!GroupStates.ContainsKey(id))
            {
                return null;
            }

            return GroupStates[id];
        }

        public bool ShouldRenderActiveDynamicIcm(string c9ref)
        {
            // True only for the four intercom states IRing, UBusy, IBusy and AllBusy; the static
            // Equals also handles a null current state.
            var currentState = GetButtonStateCache(c9ref).GetCurrentState();
            return Equals(currentState, IntercomState.IRing) || Equals(currentState, IntercomState.UBusy) || Equals(currentState, IntercomState.IBusy) || Equals(currentState, IntercomState.AllBusy);
        }

        public bool UpdateCdtAppearance(string c9ref, IConnectionState state, IConnectionState previousState, string buttonLabel, int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isHoldRecall, bool isPrivate, string buttonContentString, bool boxedOn, bool joinedUnsupervisedViaOther)
        {
            // The as cast yields null both for an unknown ref and for a cache of another type, so
            // a different button kind takes the warning path below.
            var buttonCache = GetButtonStateCache(c9ref) as CloudDialToneTraderButtonStateCache;

            if (buttonCache != null)
            {
                // The comparison must run before the assignments below, because afterwards every
                // value would match and the method would always return false. Example: if only
                // volume moves from 5 to 6, the method still returns true, and all fields are
                // rewritten either way.
                bool result = !Equals(buttonCache.GetCurrentState(), state)
                                          || !Equals(buttonCache.GetPreviousState(), previousState)
                                          || !string.Equals(buttonCache.Label, buttonLabel)
                                          || buttonCache.Volume != volume
                                          || buttonCache.Device != audioDeviceType
                                          || buttonCache.IsPriority != isPriority
                                          || buttonCache.IsPrivate != isPrivate
                                          || buttonCache.IsHoldRecall != isHoldRecall
                                          || buttonCache.ButtonContentString != buttonContentString
                                          || buttonCache.IsBoxedOn != boxedOn
                                          || buttonCache.JoinedUnsupervisedViaOther != joinedUnsupervisedViaOther;

                buttonCache.SetCurrentState(state);
                buttonCache.SetPreviousState(previousState);
                buttonCache.Label = buttonLabel;
                buttonCache.Volume = volume;
                buttonCache.Device = audioDeviceType;
                buttonCache.IsPriority = isPriority;
                buttonCache.IsPrivate = isPrivate;
                buttonCache.IsHoldRecall = isHoldRecall;
                buttonCache.ButtonContentString = buttonContentString;
                buttonCache.IsBoxedOn = boxedOn;
                buttonCache.JoinedUnsupervisedViaOther = joinedUnsupervisedViaOther;

                return result;
            }

            // Callers get false, the same answer as "nothing changed", whenever the ref has no
            // matching appearance cache.
            _logService.Warn($"Cannot find matching cdt button for c9ref: {c9ref}");
            return false;
        }

        public bool UpdateCdtSpeedDial(string c9ref, IConnectionState state, IConnectionState previousState, string buttonLabel, int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isHoldRecall, bool isPrivate, string buttonContentString, bool isRequesting, bool hasUnderlying, bool alwaysBoxOn)
        {
            // Same compare-then-store pattern as UpdateCdtAppearance, but for the speed-dial
            // cache, which tracks requesting, underlying and always-box-on flags instead of box-on
            // and the unsupervised join.
            var buttonCache = GetButtonStateCache(c9ref) as CloudDialToneSpeedDialTraderButtonStateCache;

            if (buttonCache != null)
            {
                bool result = !Equals(buttonCache.GetCurrentState(), state) ||
                              !Equals(buttonCache.GetPreviousState(), previousState) ||
                              !string.Equals(buttonCache.Label, buttonLabel) ||
                              buttonCache.Volume != volume ||
                              buttonCache.Device != audioDeviceType ||
                              buttonCache.IsPriority != isPriority ||
                              buttonCache.IsPrivate != isPrivate ||
                              buttonCache.IsHoldRecall != isHoldRecall ||
                              buttonCache.ButtonContentString != buttonContentString ||
                              buttonCache.IsRequesting != isRequesting ||
                              buttonCache.HasUnderlying != hasUnderlying ||
                              buttonCache.AlwaysBoxOn != alwaysBoxOn;

                buttonCache.SetCurrentState(state);
                buttonCache.SetPreviousState(previousState);
                buttonCache.Label = buttonLabel;
                buttonCache.Volume = volume;
                buttonCache.Device = audioDeviceType;
                buttonCache.IsPriority = isPriority;
                buttonCache.IsPrivate = isPrivate;
                buttonCache.IsHoldRecall = isHoldRecall;
                buttonCache.ButtonContentString = buttonContentString;
                buttonCache.IsRequesting = isRequesting;
                buttonCache.HasUnderlying = hasUnderlying;
                buttonCache.AlwaysBoxOn = alwaysBoxOn;

                return result;
            }

            _logService.Warn($"Cannot find matching cdt button for c9ref: {c9ref}");
            return false;
        }

        public bool UpdateCdtBoxOn(string c9ref, IConnectionState state, IConnectionState previousState, string buttonLabel, int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isPrivate, string buttonContentString)
        {
            // The box-on cache tracks fewer fields, so hold recall and the content string are
            // neither compared nor stored here.
            var buttonCache = GetButtonStateCache(c9ref) as CloudDialToneBoxOnButtonStateCache;

            if (buttonCache != null)
            {
                bool result = !Equals(buttonCache.GetCurrentState(), state) ||
                              !Equals(buttonCache.GetPreviousState(), previousState) ||
                              !string.Equals(buttonCache.Label, buttonLabel) ||
                              buttonCache.Volume != volume ||
                              buttonCache.Device != audioDeviceType ||
                              buttonCache.IsPriority != isPriority ||
                              buttonCache.IsPrivate != isPrivate;

                buttonCache.SetCurrentState(state);
                buttonCache.SetPreviousState(previousState);
                buttonCache.Label = buttonLabel;
                buttonCache.Volume = volume;
                buttonCache.Device = audioDeviceType;
                buttonCache.IsPriority = isPriority;
                buttonCache.IsPrivate = isPrivate;

                return result;
            }

            _logService.Warn($"Cannot find matching cdt button for c9ref: {c9ref}");
            return false;
        }

        public bool UpdateButtonState(
            string c9ref,
            IConnectionState currentState,
            IConnectionState previousState,
            string label,
            int volume,
            AudioDeviceTarget device,
            bool isPriority,
            bool isPrivate = false, bool isIcmMute = false)
        {
            // Uses the untyped lookup, so any cache kind is accepted here, unlike the Cdt methods.
            var buttonCache = GetButtonStateCache(c9ref);

            if (buttonCache != null)
            {
                bool result = !Equals(buttonCache.GetCurrentState(), currentState)
                              || !Equals(buttonCache.GetPreviousState(), previousState)
                              || !string.Equals(buttonCache.Label, label)
                              || buttonCache.Volume != volume
                              || buttonCache.Device != device
                              || buttonCache.IsPriority != isPriority
                              || buttonCache.IsPrivate != isPrivate
                              || buttonCache.IsIcmMute != isIcmMute;

                buttonCache.SetCurrentState(currentState);
                buttonCache.SetPreviousState(previousState);
                buttonCache.Label = label;
                buttonCache.Volume = volume;
                buttonCache.Device = device;
                buttonCache.IsPriority = isPriority;
                buttonCache.IsPrivate = isPrivate;
                buttonCache.IsIcmMute = isIcmMute;

                return result;
            }

            _logService.Warn($"Cannot find matching button for c9ref: {c9ref}");
            return false;
        }

        public bool UpdateGroupState(
            string c9ref,
            bool ptt, string label)
        {
            var groupCache = GetGroupStateCache(c9ref);

            if (groupCache != null)
            {
                // ptt is stored as the group's State; the method returns true when either it or
                // the label differs from the cache.
                bool result = groupCache.State != ptt || !string.Equals(groupCache.Label, label);
                
                groupCache.Label = label;
                groupCache.State = ptt;

                return result;
            }
            
            _logService.Warn($"Cannot find matching group for c9ref: {c9ref}");
            return false;
        }
    }
}
