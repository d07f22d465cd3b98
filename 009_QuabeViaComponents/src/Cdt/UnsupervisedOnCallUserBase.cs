/*
 * Shared base for conference participants parsed from a pipe-separated record. Create picks the
 * concrete type, and equality and hashing rest entirely on the SoData text that each subclass
 * builds.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using Prism.Commands;
using System.Windows.Input;
using C9Logging.Contracts;

namespace QuabeVia.Components.Cdt
{
   public abstract class UnsupervisedOnCallUserBase
   {
      protected const string PrivacyOn = "pon";
      protected const string PrivacyOff = "poff";

      protected readonly IGatewayService GatewayService;
      protected readonly ILogService _logService;

      public bool IsUserMuted { get; protected set; }

      public bool IsUserPrivacy { get; protected set; }

      public string SocketId { get; protected set; }

      public string MeetingId { get; }

      public string DisplayName { get; protected set; }

      public bool IsSelf { get; protected set; }

      public bool DisplayCidNumber { get; protected set; }

      public abstract void Mute(InvokeSource invokeSource);

      public abstract void Drop(InvokeSource invokeSource);

      protected virtual string SoData { get; }

      public static UnsupervisedOnCallUserBase Create(ILogService logService, string soData, IGatewayService gwService,
         ICdtManager cdtManager, Session meSession, string meetingId)
      {
         // The far-end test runs first, so any record whose first field contains the gateway
         // marker becomes a far-end user. Null is returned when neither layout validates.
         var result = soData.Split('|');
         if (UnsupervisedOnCallFarendUser.IsValid(result))
         {
            return new UnsupervisedOnCallFarendUser(logService, result, gwService, cdtManager, meetingId);
         }

         if (UnsupervisedOnCallC9User.IsValid(result))
         {
            return new UnsupervisedOnCallC9User(logService, result, gwService, meSession, meetingId);
         }

         return null;
      }

      protected UnsupervisedOnCallUserBase(ILogService logService, IGatewayService gwService, string meetingId)
      {
         _logService = logService;
         GatewayService = gwService;
         MeetingId = meetingId;
      }

      protected static readonly string Farend = "gateway";

      /// <summary>
      /// Each read builds a new command, and both commands run with ClickedInVia as the source.
      /// </summary>
      public ICommand MuteCommand =>
         new DelegateCommand(() => { Mute(InvokeSource.ClickedInVia); });

      public ICommand DropCommand =>
         new DelegateCommand(() => { Drop(InvokeSource.ClickedInVia); });

      public override bool Equals(object obj)
      {
         if (obj is UnsupervisedOnCallUserBase other)
         {
            return Equals(other);
         }

         return base.Equals(obj);
      }

      /// <summary>
      /// Participants are equal when their SoData matches. That text includes the mute flag but not
      /// privacy, so the same person seen muted and then unmuted compares unequal.
      /// </summary>
      protected bool Equals(UnsupervisedOnCallUserBase other)
      {
         return SoData == other.SoData;
      }

      public override int GetHashCode()
      {
         // Matches Equals. SoData is null unless a subclass overrides it, and a null value hashes
         // to 0.
         return SoData?.GetHashCode() ?? 0;
      }
   }
}
