/*
 * Manages tone items through a state machine over PlayState, moving them between Queued, Playing,
 * Silenced and Finished. Each item decides through CanPlay whether it may start, judged against
 * every ringer in soundPlayer.AllRingers, and GetNextPlayableItems proposes which queued items
 * should follow it. The subtype Play overrides settle the output device and tone, then call the
 * base Play, which starts the file through IAudioControl and keeps the returned MediaId. TryStop,
 * TrySilence and TryUnSilence act only when the caller's ringer id matches a non-empty RingerId. A
 * stop with tempPause puts a playing item back to Queued instead of Finished.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.Components.Ringer
{
    /// <summary>
    /// Shared base of all tone items: it holds playback state and implements id-matched stop,
    /// silence and unsilence, leaving CanPlay and IsNotification to each subtype.
    /// </summary>
    public abstract class RingerItemBase : IRingerItem
    {
        /// <summary>
        /// PlayState is left at its enum default here; subtypes that take an isSilenced flag set
        /// Silenced after this runs.
        /// </summary>
        protected RingerItemBase(string ringTone, RingCadence ringCadence, float volume, string ringerId, AudioDeviceTarget playingDevice = AudioDeviceTarget.None)
        {
            RingTone = ringTone;
            RingCadence = ringCadence;
            Volume = volume;
            RingerId = ringerId;
            PlayingDevice = playingDevice;
        }

        public RingCadence RingCadence { get; set; }

        public string RingTone { get; set; }

        /// <summary>
        /// Kept on the caller's scale; Play divides it by 100 before handing it to IAudioControl,
        /// and TryUnSilence can replace it.
        /// </summary>
        public float Volume { get; protected set; }

        public string RingerId { get; }

        /// <summary>
        /// Handle returned by PlayFileLocally; TryStop resets it to 0, so the media-id overload of
        /// TryStop refuses 0, while TrySilence leaves the handle set.
        /// </summary>
        public int MediaId { get; protected set; }

        public PlayState PlayState { get; protected set; }

        public AudioDeviceTarget PlayingDevice { get; set; } = AudioDeviceTarget.None;

        public abstract bool IsNotification { get; }

        public virtual void Play(ISoundPlayer soundPlayer, IAudioControl audioControl, IAudioDeviceManager audioDeviceManager)
        {
            // The file is looked up in soundPlayer.Ringtones by RingTone and loops only for a
            // Continuous cadence; a Volume of 50 reaches PlayFileLocally as 0.5.
            MediaId = audioControl.PlayFileLocally(PlayingDevice, soundPlayer.Ringtones[RingTone], RingCadence == RingCadence.Continuous, Volume / 100, IsNotification);
            PlayState = PlayState.Playing;
        }

        /// <summary>
        /// Returns true whenever the id matches, even if nothing was playing, and false on a
        /// mismatch; an empty or null own RingerId never matches, even against an equal argument.
        /// </summary>
        public bool TryStop(IAudioControl audioControl, string ringerId, bool tempPause)
        {
            if (RingerId != ringerId || string.IsNullOrEmpty(RingerId))
            {
                return false;
            }
            // A playing item is stopped and either requeued, so it can be offered again later, or
            // marked Finished.
            if (PlayState == PlayState.Playing)
            {
                audioControl.StopPlayFileLocally(MediaId);
                MediaId = 0;
                PlayState = tempPause ? PlayState.Queued : PlayState.Finished;
            }
            // This branch only sees items that were Silenced on entry, because a Playing item has
            // already moved to Queued or Finished above. A full stop finishes such an item, while
            // a temporary pause leaves it Silenced.
            if (PlayState == PlayState.Silenced && !tempPause)
            {
                PlayState = PlayState.Finished;
            }

            return true;
        }

        public virtual bool TrySilence(IAudioControl audioControl, string ringerId)
        {
            if (RingerId != ringerId || string.IsNullOrEmpty(RingerId))
            {
                return false;
            }
            if (PlayState == PlayState.Playing)
            {
                // The audio stops but MediaId is kept, so a later TryStop by that media id can
                // still find the silenced item and finish it; items in other states are left
                // unchanged.
                audioControl.StopPlayFileLocally(MediaId);
                PlayState = PlayState.Silenced;
            }

            return true;
        }

        public virtual bool TryUnSilence(string ringerId, float volumeToResumeAt)
        {
            // Only a silenced item with a positive resume volume is revived. It returns to Queued
            // with the new volume, so it has to be chosen and played again rather than resuming in
            // place.
            if (RingerId != ringerId || string.IsNullOrEmpty(RingerId) || PlayState != PlayState.Silenced || volumeToResumeAt <= 0)
            {
                return false;
            }

            Volume = volumeToResumeAt;
            PlayState = PlayState.Queued;
            return true;
        }

        /// <summary>
        /// Matches on the playback handle instead of the ringer id; 0 is refused because TryStop
        /// stores 0 once playback ends, and the id-based TryStop then does the work.
        /// </summary>
        public bool TryStop(IAudioControl audioControl, int mediaId, bool tempPause) =>
            MediaId == mediaId && mediaId != 0 && TryStop(audioControl, RingerId, tempPause);

        public abstract bool CanPlay(ISoundPlayer soundPlayer);

        /// <summary>
        /// By default an item proposes no successors; subtypes override this to name which queued
        /// items should play next.
        /// </summary>
        public virtual IEnumerable<IRingerItem> GetNextPlayableItems(ISoundPlayer soundPlayer)
        {
            return Enumerable.Empty<IRingerItem>();
        }
    }

    /// <summary>
    /// Adds a priority flag: a priority item pre-empts non-priority prioritized items, and all of
    /// these report as notifications.
    /// </summary>
    public class PrioritizedRingerItemBase : RingerItemBase, IPrioritizedRingerItem
    {
        protected PrioritizedRingerItemBase(string ringTone, RingCadence ringCadence, float volume, string ringerId, bool isPriority) : base(ringTone, ringCadence, volume, ringerId)
        {
            IsPriority = isPriority;
        }

        public override bool IsNotification => true;

        public bool IsPriority { get; private set; }

        public override bool CanPlay(ISoundPlayer soundPlayer)
        {
            if (PlayState != PlayState.Queued)
            {
                return false;
            }
            // A priority item waits only for another priority item that is already Playing, so
            // several queued priority items can pass this check at the same time.
            if (IsPriority)
            {
                return !soundPlayer.AllRingers.OfType<IPrioritizedRingerItem>().Any(r => r.PlayState == PlayState.Playing && r.IsPriority);
            }
            // A non-priority item is held back while any priority item is Playing or still Queued;
            // with one priority and one non-priority item both Queued, only the priority item
            // passes.
            return !soundPlayer.AllRingers.OfType<IPrioritizedRingerItem>().Any(r => (r.PlayState == PlayState.Playing || r.PlayState == PlayState.Queued) && r.IsPriority);
        }

        public override IEnumerable<IRingerItem> GetNextPlayableItems(ISoundPlayer soundPlayer)
        {
            // Gathers every queued prioritized ringer whose own CanPlay passes, including subtype
            // conditions such as DialToneDoNotDisturb. The iterator is lazy, so this runs only
            // when the caller enumerates it.
            var candidates = soundPlayer.AllRingers
                .OfType<IPrioritizedRingerItem>()
                .Where(r => r.CanPlay(soundPlayer) && r.PlayState == PlayState.Queued)
                .ToList();

            // A priority item is yielded alone
            var priorityItem = candidates.FirstOrDefault(i => i.IsPriority);
            // Only the first priority candidate in AllRingers order is returned. Under the CanPlay
            // rules above, a queued priority item already keeps non-priority items out of the
            // list.
            if (priorityItem != null)
            {
                yield return priorityItem;
                yield break;
            }

            // Otherwise yield all candidates
            foreach (var candidate in candidates)
            {
                yield return candidate;
            }
        }
    }

    /// <summary>
    /// Always reports as a notification and is held back while the player's IntercomDoNotDisturb
    /// flag is set.
    /// </summary>
    public class IntercomURingTone : RingerItemBase
    {
        public override bool IsNotification => true;

        public override bool CanPlay(ISoundPlayer soundPlayer)
        {
            return !soundPlayer.IntercomDoNotDisturb && PlayState == PlayState.Queued;
        }

        public IntercomURingTone(string ringTone, RingCadence ringCadence, float volume, string ringerId, bool isSilenced) : base(ringTone, ringCadence, volume, ringerId)
        {
            // A zero volume or the silenced flag starts the item as Silenced, which keeps CanPlay
            // false until TryUnSilence requeues it with a positive volume.
            if (isSilenced || volume == 0)
            {
                PlayState = PlayState.Silenced;
            }
        }

        public override void Play(ISoundPlayer soundPlayer, IAudioControl audioControl, IAudioDeviceManager audioDeviceManager)
        {
            // The item follows the player's current notification device rather than the device it
            // was built with.
            if (soundPlayer.NotificationDevice != PlayingDevice)
            {
                PlayingDevice = soundPlayer.NotificationDevice;
            }

            // An unusable device is reported to the device manager, but playback still goes ahead
            // on it.
            if (!audioDeviceManager.IsDeviceUsable(PlayingDevice))
            {
                audioDeviceManager.UpdateNotificationsDeviceFailed(PlayingDevice,false);
            }

            base.Play(soundPlayer, audioControl, audioDeviceManager);
        }
    }

    public class RingDownURingTone : PrioritizedRingerItemBase
    {
        public RingDownURingTone(string ringTone, RingCadence ringCadence, float volume, string ringerId, bool isPriority, bool isSilenced) : base(ringTone, ringCadence, volume, ringerId, isPriority)
        {
            if (isSilenced || volume == 0)
            {
                PlayState = PlayState.Silenced;
            }
        }

        public override void Play(ISoundPlayer soundPlayer, IAudioControl audioControl, IAudioDeviceManager audioDeviceManager)
        {
            // Starting a priority item pauses every playing non-priority prioritized item with
            // tempPause. This sets them back to Queued, so GetNextPlayableItems can offer them
            // again later.
            if (IsPriority)
            {
                soundPlayer.AllRingers.OfType<IPrioritizedRingerItem>().Where(r => !r.IsPriority && r.PlayState == PlayState.Playing).ForEach(r =>
                {
                    r.TryStop(audioControl, r.RingerId, tempPause: true);
                });
            }

            if (soundPlayer.NotificationDevice != PlayingDevice)
            {
                PlayingDevice = soundPlayer.NotificationDevice;
            }

            if (!audioDeviceManager.IsDeviceUsable(PlayingDevice))
            {
                audioDeviceManager.UpdateNotificationsDeviceFailed(PlayingDevice, false);
            }

            // While the player is busy, the tone and cadence are overwritten with the on/off-hook
            // values, and the change stays on the item for any later Play.
            if (soundPlayer.IsBusy)
            {
                RingTone = soundPlayer.GetOnOffHookRingtone();
                RingCadence = soundPlayer.GetOnOffHookCadence();
            }

            base.Play(soundPlayer, audioControl, audioDeviceManager);
        }
    }

    /// <summary>
    /// Uses the same pre-emption and device handling as RingDownURingTone but has no busy-state
    /// tone swap; it is also blocked while DialToneDoNotDisturb is set.
    /// </summary>
    public class DialToneURingTone : PrioritizedRingerItemBase
    {
        public DialToneURingTone(string ringTone, RingCadence ringCadence, float volume, string ringerId, bool isPriority, bool isSilenced) : base(ringTone, ringCadence, volume, ringerId, isPriority)
        {
            if (isSilenced || volume == 0)
            {
                PlayState = PlayState.Silenced;
            }
        }

        public override void Play(ISoundPlayer soundPlayer, IAudioControl audioControl, IAudioDeviceManager audioDeviceManager)
        {
            if (IsPriority)
            {
                soundPlayer.AllRingers.OfType<IPrioritizedRingerItem>().Where(r => !r.IsPriority && r.PlayState == PlayState.Playing).ForEach(r =>
                {
                    r.TryStop(audioControl, r.RingerId, tempPause: true);
                });
            }

            if (soundPlayer.NotificationDevice != PlayingDevice)
            {
                PlayingDevice = soundPlayer.NotificationDevice;
            }

            if (!audioDeviceManager.IsDeviceUsable(PlayingDevice))
            {
                audioDeviceManager.UpdateNotificationsDeviceFailed(PlayingDevice, false);
            }

            base.Play(soundPlayer, audioControl, audioDeviceManager);
        }

        public override bool CanPlay(ISoundPlayer soundPlayer)
        {
            return !soundPlayer.DialToneDoNotDisturb && base.CanPlay(soundPlayer);
        }
    }

    /// <summary>
    /// Only one SignalTone plays at a time, and silencing is refused.
    /// </summary>
    public class SignalTone : RingerItemBase
    {
        public SignalTone(string ringTone, RingCadence ringCadence, float volume, string ringerId) : base(ringTone, ringCadence, volume, ringerId)
        {
        }

        public override bool IsNotification => true;

        public override bool CanPlay(ISoundPlayer soundPlayer)
        {
            // Passes only when every SignalTone in AllRingers, this one included, is Queued. Any
            // listed SignalTone in another state, such as Playing, Silenced or Finished, blocks
            // all the others.
            return soundPlayer.AllRingers.OfType<SignalTone>().All(r => r.PlayState == PlayState.Queued) && PlayState == PlayState.Queued;
        }

        public override IEnumerable<IRingerItem> GetNextPlayableItems(ISoundPlayer soundPlayer)
        {
            // Proposes just the first queued SignalTone in list order, without consulting its
            // CanPlay.
            var candidates = soundPlayer.AllRingers
                .OfType<SignalTone>()
                .Where(r => r.PlayState == PlayState.Queued)
                .FirstOrDefault();

            if (candidates != null)
            {
                yield return candidates;
            }
        }

        public override void Play(ISoundPlayer soundPlayer, IAudioControl audioControl, IAudioDeviceManager audioDeviceManager)
        {
            if (soundPlayer.NotificationDevice != PlayingDevice)
            {
                PlayingDevice = soundPlayer.NotificationDevice;
            }
            // The configured tone is always replaced by the on/off-hook ringtone before playing;
            // the cadence is kept.
            RingTone = soundPlayer.GetOnOffHookRingtone();

            base.Play(soundPlayer, audioControl, audioDeviceManager);
        }

        public override bool TrySilence(IAudioControl audioControl, string ringerId) => false;

        public override bool TryUnSilence(string ringerId, float volumeToResumeAt) => false;
    }

    public class SignalRingBackTone : RingerItemBase
    {
        public SignalRingBackTone(string ringTone, RingCadence ringCadence, float volume, string ringerId, AudioDeviceTarget playingDevice) : base(ringTone, ringCadence, volume, ringerId, playingDevice)
        {
        }

        public override bool IsNotification => true;

        /// <summary>
        /// Clears conflicting audio before playing. The first playing continuous RingBackTone is
        /// paused back to Queued, the first playing non-continuous one is stopped at once through
        /// the player, and a playing SignalRingBackTone with this RingerId is stopped as well.
        /// </summary>
        public override void Play(ISoundPlayer soundPlayer, IAudioControl audioControl, IAudioDeviceManager audioDeviceManager)
        {
            var oldContinuousRingBack = soundPlayer.AllRingers.OfType<RingBackTone>().FirstOrDefault(r => r.PlayState == PlayState.Playing && r.RingCadence == RingCadence.Continuous);
            oldContinuousRingBack?.TryStop(audioControl, oldContinuousRingBack.RingerId, tempPause: true);

            var oldSingleRingBackToneId = soundPlayer.AllRingers.OfType<RingBackTone>().FirstOrDefault(r => r.PlayState == PlayState.Playing && r.RingCadence != RingCadence.Continuous);

            if (oldSingleRingBackToneId != null)
            {
                soundPlayer.StopRingBackImmediate(oldSingleRingBackToneId.RingerId);
            }
            
            var oldSingleRingerId = soundPlayer.AllRingers.OfType<SignalRingBackTone>().FirstOrDefault(r => r.RingerId == RingerId && r.PlayState == PlayState.Playing);
            if (oldSingleRingerId != null)
            {
                soundPlayer.StopSignalRingBackImmediate(oldSingleRingerId.RingerId);
            }

            base.Play(soundPlayer, audioControl, audioDeviceManager);
        }

        /// <summary>
        /// Always allowed to start, whatever its current state.
        /// </summary>
        public override bool CanPlay(ISoundPlayer soundPlayer) => true;

        public override bool TrySilence(IAudioControl audioControl, string ringerId) => false;

        public override bool TryUnSilence(string ringerId, float volumeToResumeAt) => false;

        public override IEnumerable<IRingerItem> GetNextPlayableItems(ISoundPlayer soundPlayer)
        {
            // Proposes every queued ringer of any type whose CanPlay passes, with priority items
            // first; OrderByDescending on the bool puts true first and keeps list order within
            // each group. Enumerating the result can stop audio, because RingBackTone.CanPlay may
            // call StopRingBackImmediate.
            return soundPlayer.AllRingers
                    .Where(r => r.PlayState == PlayState.Queued && r.CanPlay(soundPlayer))
                    .OrderByDescending(r => r is IPrioritizedRingerItem priorityItem && priorityItem.IsPriority);
        }
    }

    /// <summary>
    /// Played with IsNotification false, and silencing is refused.
    /// </summary>
    public class RingBackTone : RingerItemBase
    {
        public RingBackTone(string ringTone, RingCadence ringCadence, float volume, string ringerId, AudioDeviceTarget playingDevice) : base(ringTone, ringCadence, volume, ringerId, playingDevice)
        {
        }

        public override bool IsNotification => false;

        public override bool CanPlay(ISoundPlayer soundPlayer)
        {
            // Looks for a playing RingBackTone with the same RingerId, which can be this item
            // itself; this item's own PlayState is not checked.
            var oldRingBackTone = soundPlayer.AllRingers.OfType<RingBackTone>().FirstOrDefault(r => r.RingerId == RingerId && r.PlayState == PlayState.Playing);
            if (oldRingBackTone != null)
            {
                // A single-cadence tone never interrupts a continuous one with the same id.
                if (oldRingBackTone.RingCadence == RingCadence.Continuous && this.RingCadence == RingCadence.Single)
                {
                    return false;
                }

                // A continuous tone replaces a single one: the old tone is stopped immediately as
                // a side effect of this check, and then true is returned.
                if (oldRingBackTone.RingCadence == RingCadence.Single && this.RingCadence == RingCadence.Continuous)
                {
                    soundPlayer.StopRingBackImmediate(oldRingBackTone.RingerId);
                    return true;
                }

                // Any other pairing, such as two continuous tones for the same id, is refused
                // while the old one plays.
                return false;
            }
            return true;
        }

        public override bool TrySilence(IAudioControl audioControl, string ringerId) => false;

        public override bool TryUnSilence(string ringerId, float volumeToResumeAt) => false;
    }

    /// <summary>
    /// Always playable regardless of state, and played with IsNotification false.
    /// </summary>
    public class TestTone : RingerItemBase
    {
        public TestTone(string ringTone, RingCadence ringCadence, float volume, string ringerId) : base(ringTone, ringCadence, volume, ringerId)
        {
        }

        public override bool IsNotification => false;

        public override bool CanPlay(ISoundPlayer soundPlayer)
        {
            return true;
        }
    }

    /// <summary>
    /// Always playable regardless of state, and played with IsNotification false.
    /// </summary>
    public class HoldRecallTone : RingerItemBase
    {
        public HoldRecallTone(string ringTone, RingCadence ringCadence, float volume, string ringerId) : base(ringTone, ringCadence, volume, ringerId)
        {
        }

        public override bool IsNotification => false;

        public override bool CanPlay(ISoundPlayer soundPlayer)
        {
            return true;
        }
    }
}
