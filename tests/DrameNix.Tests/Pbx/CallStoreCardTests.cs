/*
 * Checks how CallStore arranges active calls across its expanded card and two collapsed cards when
 * a collapsed call is swapped in for a held expanded call. The calls are real CallModel objects
 * whose collaborators are recording proxies from CallManagerTests.Fake.
 */
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.CallManager;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.UserPreferences;
using Xunit;
using Fake = DrameNix.Tests.Pbx.CallManagerTests.Fake;

namespace DrameNix.Tests.Pbx
{
    /// <summary>The call store's three cards, with calls built as the call manager builds them.</summary>
    public class CallStoreCardTests
    {
        /// <summary>
        /// Every call gets the same null third argument and the value 0.
        /// </summary>
        private static CallModel Call() =>
            new CallModel(Fake.Of<IUserPreferenceCacheService>(), Fake.Of<DrameNix.Common.Concurrency.ITaskFactory>(), null, Fake.Of<ICallManager>(), Fake.Of<DrameNix.Common.Components.Audio.IAudioDeviceManager>(), 0, Fake.Of<IExtensionInfoCacheService>(), Fake.Of<C9Logging.Contracts.ILogService>());

        [Fact]
        public void SwappingACollapsedCallInForAHeldOneLeavesNoEmptyCardAboveAFilledOne()
        {
            var store = new CallStore(Fake.Of<C9Logging.Contracts.ILogService>(), Fake.Of<IUserPreferenceCacheService>(), null, Fake.Of<DrameNix.Common.Concurrency.ITaskFactory>(), Fake.Of<C9CloudHub.Contracts.Services.ICloudHubService>());
            CallModel a = Call(), b = Call(), c = Call();
            // Each new active call takes the expanded card and pushes the earlier ones down, so
            // after three calls c is expanded, b is first collapsed and a is second collapsed.
            store.SetActiveCall(a, null);
            store.SetActiveCall(b, null);
            store.SetActiveCall(c, null);
            Assert.Equal((c, b, a), (store.ExpandedActiveCall, store.CollapsedActiveCall1, store.CollapsedActiveCall2));
            c.CallState = CallUiStates.OnHold;

            // Swap returns the held call it displaced; b moves up, a follows it, and the last card
            // is emptied rather than left empty above a filled one.
            Assert.Same(c, store.Swap(b));

            Assert.Equal((b, a, (ICallModel)null), (store.ExpandedActiveCall, store.CollapsedActiveCall1, store.CollapsedActiveCall2));
        }
    }
}
