/*
 * Abstract conference participant. It holds the gateway and log services, the meeting id and the
 * mute, privacy, self and caller-id display flags. The Create factory splits a pipe-delimited
 * record and returns the far-end or C9 subclass. Mute and Drop are left to the subclasses, which
 * also supply SoData, the string that defines equality and the hash code.
 */
using C9CallTypes.CloudDialTone.Contracts.Services;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState;
using Prism.Commands;
using System.Windows.Input;
using C9Logging.Contracts;

namespace C9CallTypes.CloudDialTone.Services
{
    public abstract class UnsupervisedOnCallUserBase : IUnsupervisedOnCallUser
    {
        protected readonly IGatewayService GatewayService;
        protected readonly ILogService LogService;
        /// <summary>
        /// Matched as a substring of the lowercased first field by both subclasses' IsValid checks.
        /// </summary>
        protected static readonly string Farend = "gateway";
        protected const string PrivacyOn = "pon";
        protected const string PrivacyOff = "poff";

        public abstract string SocketId { get; protected set; }
        public abstract string DisplayName { get; protected set; }
        protected abstract string SoData { get; }

        public bool IsUserMuted { get; protected set; }
        public bool IsUserPrivacy { get; protected set; }
        public string MeetingId { get; }
        public bool IsSelf { get; protected set; }
        public bool DisplayCidNumber { get; protected set; }

        /// <summary>
        /// The far-end check must run first, because the DORBEDEX check exists to reject gateway
        /// records. An unrecognised record returns null, and a null soData throws.
        /// </summary>
        public static UnsupervisedOnCallUserBase Create(ILogService logService, string soData, IGatewayService gwService, ICdtManager cdtManager, Session meSession, string meetingId)
        {
            // Empty fields are kept, so "a||c" yields three fields with an empty middle one, and
            // the subclasses' non-empty checks can reject it.
            var result = soData.Split('|');
            if (UnsupervisedOnCallFarendUser.IsValid(result)) return new UnsupervisedOnCallFarendUser(logService, result, gwService, cdtManager, meetingId);
            if (UnsupervisedOnCallC9User.IsValid(result)) return new UnsupervisedOnCallC9User(logService, result, gwService, meSession, meetingId);
            return null;
        }

        protected UnsupervisedOnCallUserBase(ILogService logService, IGatewayService gwService, string meetingId)
        {
            LogService = logService;
            GatewayService = gwService;
            MeetingId = meetingId;
        }

        /// <summary>
        /// A new DelegateCommand is created on every read. Each one calls Mute with
        /// InvokeSource.PB.
        /// </summary>
        public ICommand MuteCommand => new DelegateCommand(() => { Mute(InvokeSource.PB); });
        public ICommand DropCommand => new DelegateCommand(() => { Drop(InvokeSource.PB); });
        public abstract void Mute(InvokeSource invokeSource);
        public abstract void Drop(InvokeSource invokeSource);

        public override bool Equals(object obj)
        {
            // Any other object falls back to reference equality.
            if (obj is UnsupervisedOnCallUserBase o) return Equals(o);
            return base.Equals(obj);
        }

        protected bool Equals(UnsupervisedOnCallUserBase other)
        {
            // An ordinal comparison of the SoData strings. Participants with identical records are
            // equal even when they are separate instances.
            return SoData == other.SoData;
        }

        public override int GetHashCode()
        {
            // Matches Equals by hashing SoData, and a null SoData gives 0.
            return SoData?.GetHashCode() ?? 0;
        }
    }
}
