// Stands in for the TV audio socket object parser that SoParsingServiceLocator creates and no part
// holds: it gives a TV audio button the update the main view model gives any other button
// (push-to-talk and device from the user's own session, then the button's own SoUpdated).
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.UserPreferences;
using QuabeVia.Components.DialBoard.SoParsing;

namespace C9CallTypes.TvAudio.SoParsing
{
    public class TvAudioParsingService : SoParsingServiceBase<TvAudioViewModel>
    {
        public TvAudioParsingService(IUserInfoCacheService userInfoCacheService) : base(userInfoCacheService)
        {
        }

        public override void ParseSoForItemType(SocketObject so, TvAudioViewModel item)
        {
            item.UpdatedPushToTalk(so);
            item.SoUpdated(so);
        }

        // UpdatedPushToTalk sets the device from the user's own session.
        protected override void TrySetDeviceFromSo(Session me, TvAudioViewModel item)
        {
        }
    }
}
