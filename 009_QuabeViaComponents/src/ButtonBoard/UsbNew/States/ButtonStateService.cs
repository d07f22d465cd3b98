/*
 * Holds the per-button state caches, keyed by c9 reference, and the group caches, keyed by id, in
 * two public dictionaries; this class reads and updates them but never adds entries. Lookups
 * return null for an unknown key. Each Update method finds the cache, works out whether any
 * tracked field differs from the new values, overwrites those fields, and returns whether anything
 * changed. An unknown key, or a cache of the wrong subtype for a CDT method, logs a warning and
 * returns false without changing anything.
 */
using C9ButtonBoard.Contracts;
using MineTra.Contracts;
using DrameNix.Contracts;
using C9StateMachine;
using System.Collections.Generic;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.States
{
    public class ButtonStateService : IButtonStateService
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Keyed by the button's c9 reference; values may be any cache type, including the
        /// CloudDialTone subtypes the CDT updates require.
        /// </summary>
        public IDictionary<string, ITraderButtonStateCache> ButtonStates { get; } = new Dictionary<string, ITraderButtonStateCache>();
        public IDictionary<string, GroupButtonStateCache> GroupStates { get; } = new Dictionary<string, GroupButtonStateCache>();

        public ButtonStateService(ILogService logService)
        {
            _logService = logService;
        }

        /// <summary>
        /// Returns null both when the key is missing and when the entry is not a
        /// TraderButtonStateCache&lt;T&gt; for this T, because of the as cast.
        /// </summary>
        public TraderButtonStateCache<T> GetButtonStateCache<T>(string c9RefNum) where T : IConnectionState
        {
            if (!ButtonStates.ContainsKey(c9RefNum))
            {
                return null;
            }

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

        public GroupButtonStateCache GetGroupStateCache(string id)
        {
            if (!GroupStates.ContainsKey(id))
            {
                return null;
            }

            return GroupStates[id];
        }

        /// <summary>
        /// True only when the current state equals IntercomState.IRing, UBusy, IBusy or AllBusy,
        /// compared with Equals rather than by reference.
        /// </summary>
        public bool ShouldRenderActiveDynamicIcm(string c9ref)
        {
            IConnectionState connectionState = GetButtonStateCache(c9ref).GetCurrentState();
            return Equals(connectionState, IntercomState.IRing) ||
                   Equals(connectionState, IntercomState.UBusy) ||
                   Equals(connectionState, IntercomState.IBusy) ||
                   Equals(connectionState, IntercomState.AllBusy);
        }

        /// <summary>
        /// hasChanged is computed before any field is written; afterwards every field would match
        /// the inputs. For example, if only the volume changed from 5 to 8, this returns true and
        /// still rewrites all eleven fields with the same values.
        /// </summary>
        public bool UpdateCdtAppearance(string c9ref, IConnectionState state, IConnectionState previousState, string buttonLabel, int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isHoldRecall, bool isPrivate, string buttonContentString, bool boxedOn, bool joinedUnsupervisedViaOther)
        {
            if (GetButtonStateCache(c9ref) is CloudDialToneTraderButtonStateCache oldState)
            {
                var hasChanged = !Equals(oldState.GetCurrentState(), state) ||
                                 !Equals(oldState.GetPreviousState(), previousState) ||
                                 !string.Equals(oldState.Label, buttonLabel) ||
                                 oldState.Volume != volume ||
                                 oldState.Device != audioDeviceType ||
                                 oldState.IsPriority != isPriority ||
                                 oldState.IsPrivate != isPrivate ||
                                 oldState.IsHoldRecall != isHoldRecall ||
                                 oldState.ButtonContentString != buttonContentString ||
                                 oldState.IsBoxedOn != boxedOn ||
                                 oldState.JoinedUnsupervisedViaOther != joinedUnsupervisedViaOther;
                oldState.SetCurrentState(state);
                oldState.SetPreviousState(previousState);
                oldState.Label = buttonLabel;
                oldState.Volume = volume;
                oldState.Device = audioDeviceType;
                oldState.IsPriority = isPriority;
                oldState.IsPrivate = isPrivate;
                oldState.IsHoldRecall = isHoldRecall;
                oldState.ButtonContentString = buttonContentString;
                oldState.IsBoxedOn = boxedOn;
                oldState.JoinedUnsupervisedViaOther = joinedUnsupervisedViaOther;
                return hasChanged;
            }
                
            // Also reached when the entry exists but is not a CloudDialToneTraderButtonStateCache,
            // so the warning covers a wrong cache type as well as a missing one.
            _logService.Warn($"Cannot find matching cdt button for c9ref: {c9ref}");
            return false;
        }

        /// <summary>
        /// Same pattern as UpdateCdtAppearance, but for the speed-dial cache, with IsRequesting,
        /// HasUnderlying and AlwaysBoxOn in place of the boxed-on and joined flags.
        /// </summary>
        public bool UpdateCdtSpeedDial(string c9ref, IConnectionState state, IConnectionState previousState, string buttonLabel, int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isHoldRecall, bool isPrivate, string buttonContentString, bool isRequesting, bool hasUnderlying, bool alwaysBoxOn)
        {
            if (GetButtonStateCache(c9ref) is CloudDialToneSpeedDialTraderButtonStateCache oldState)
            {
                var hasChanged = !Equals(oldState.GetCurrentState(), state) ||
                                 !Equals(oldState.GetPreviousState(), previousState) ||
                                 !string.Equals(oldState.Label, buttonLabel) ||
                                 oldState.Volume != volume ||
                                 oldState.Device != audioDeviceType ||
                                 oldState.IsPriority != isPriority ||
                                 oldState.IsPrivate != isPrivate ||
                                 oldState.IsHoldRecall != isHoldRecall ||
                                 oldState.ButtonContentString != buttonContentString ||
                                 oldState.IsRequesting != isRequesting ||
                                 oldState.HasUnderlying != hasUnderlying ||
                                 oldState.AlwaysBoxOn != alwaysBoxOn;
                oldState.SetCurrentState(state);
                oldState.SetPreviousState(previousState);
                oldState.Label = buttonLabel;
                oldState.Volume = volume;
                oldState.Device = audioDeviceType;
                oldState.IsPriority = isPriority;
                oldState.IsPrivate = isPrivate;
                oldState.IsHoldRecall = isHoldRecall;
                oldState.ButtonContentString = buttonContentString;
                oldState.IsRequesting = isRequesting;
                oldState.HasUnderlying = hasUnderlying;
                oldState.AlwaysBoxOn = alwaysBoxOn;
                return hasChanged;
            }
                
            _logService.Warn($"Cannot find matching cdt button for c9ref: {c9ref}");
            return false;
        }
        
        /// <summary>
        /// Box-on caches compare and write only seven fields; hold-recall and content string are
        /// neither checked nor changed here.
        /// </summary>
        public bool UpdateCdtBoxOn(string c9ref, IConnectionState state, IConnectionState previousState, string buttonLabel, int volume, AudioDeviceTarget audioDeviceType, bool isPriority, bool isPrivate, string buttonContentString)
        {
            if (GetButtonStateCache(c9ref) is CloudDialToneBoxOnButtonStateCache oldState)
            {
                var hasChanged = !Equals(oldState.GetCurrentState(), state) ||
                                 !Equals(oldState.GetPreviousState(), previousState) ||
                                 !string.Equals(oldState.Label, buttonLabel) ||
                                 oldState.Volume != volume ||
                                 oldState.Device != audioDeviceType ||
                                 oldState.IsPriority != isPriority ||
                                 oldState.IsPrivate != isPrivate;
                oldState.SetCurrentState(state);
                oldState.SetPreviousState(previousState);
                oldState.Label = buttonLabel;
                oldState.Volume = volume;
                oldState.Device = audioDeviceType;
                oldState.IsPriority = isPriority;
                oldState.IsPrivate = isPrivate;
                return hasChanged;
            }
            
            _logService.Warn($"Cannot find matching cdt button for c9ref: {c9ref}");
            return false;
        }

        /// <summary>
        /// Accepts any cache type. isPrivate and isIcmMute default to false, so a caller that
        /// leaves them out resets both flags on the cache and may get true back just for that
        /// reset.
        /// </summary>
        public bool UpdateButtonState(string c9ref, IConnectionState currentState, IConnectionState previousState, string label, int volume, AudioDeviceTarget device, bool isPriority, bool isPrivate = false, bool isIcmMute = false)
        {
            // The empty property pattern is a plain non-null test on the looked-up cache.
            if (GetButtonStateCache(c9ref) is { } oldState)
            {
                var hasChanged = !Equals(oldState.GetCurrentState(), currentState) ||
                                 !Equals(oldState.GetPreviousState(), previousState) ||
                                 !string.Equals(oldState.Label, label) ||
                                 oldState.Volume != volume ||
                                 oldState.Device != device ||
                                 oldState.IsPriority != isPriority ||
                                 oldState.IsPrivate != isPrivate ||
                                 oldState.IsIcmMute != isIcmMute;
                oldState.SetCurrentState(currentState);
                oldState.SetPreviousState(previousState);
                oldState.Label = label;
                oldState.Volume = volume;
                oldState.Device = device;
                oldState.IsPriority = isPriority;
                oldState.IsPrivate = isPrivate;
                oldState.IsIcmMute = isIcmMute;
                return hasChanged;
            }
                
            _logService.Warn($"Cannot find matching button for c9ref: {c9ref}");
            return false;
        }

        /// <summary>
        /// The ptt flag is stored as the group's State, and a change to either that flag or the
        /// label counts as changed.
        /// </summary>
        public bool UpdateGroupState(string c9ref, bool ptt, string label)
        {
            if (GetGroupStateCache(c9ref) is { } oldState)
            {
                var hasChanged = oldState.State != ptt || !string.Equals(oldState.Label, label);
                oldState.Label = label;
                oldState.State = ptt;
                return hasChanged;
            }
                
            _logService.Warn($"Cannot find matching group for c9ref: {c9ref}");
            return false;
        }
    }
}
