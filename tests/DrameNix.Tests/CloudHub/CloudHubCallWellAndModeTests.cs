/*
 * Tests CloudHub call wells and the CloudHub service through fakes built by Fake.Of, each
 * answering a member by its name. The answering lambdas read captured variables at each call, so
 * the tests change the calls list or the dial entry between two Sync calls to make the well see a
 * change. Each well is synced once before the change, so the second Sync can compare against it
 * and report what must be refreshed.
 */
using System.Collections.ObjectModel;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Pbx.CallWell;
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.Pbx.Services.CallManager;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.CallWells;
using C9CloudHub.Modes;
using C9CloudHub.Services;
using C9Logging.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using Xunit;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace DrameNix.Tests.CloudHub
{
    public class CloudHubCallWellAndModeTests
    {
        // A call on the well: what the dial pad shows and what the connection carries.
        public interface ICallOnWell : IDialPadItem, IConnectionUnderlying { }

        [Fact]
        public void ACompositeWellThatDropsToOneCallTakesItsPagingArrowOff()
        {
            // The call implements both interfaces, so one object is the connection's underlying
            // call and the dial pad item labelled "Desk".
            var call = Fake.Of<ICallOnWell>((n, a) => n == "get_ButtonLabel" ? "Desk" : null);
            var shown = Fake.Of<IConnection>((n, a) => n == "get_Underlying" ? call : null);
            var calls = new ObservableCollection<IConnection> { shown, Fake.Of<IConnection>() };
            // HasNext is computed at each read from calls.Count, so removing the second call turns
            // it from true to false.
            var item = Fake.Of<ICompositeCallWellItem>((n, a) => n switch
            {
                "get_IsReady" => true,
                "get_CallWellDisplayItems" => calls,
                "get_SelectedItem" => shown,
                "get_DisplayNumber" => 1,
                "get_HasNext" => calls.Count > 1,
                _ => null
            });
            var service = Fake.Of<ICloudHubService>();
            var well = new CompositeCloudHubCallWell(Fake.Of<ILogService>(), service, item, Fake.Of<ITaskFactory>());

            // The well is synced before its first packet is built; with two calls, row 1 shows the
            // down arrow.
            well.Sync(service);
            Assert.Equal((byte)Icon.ARROW_DOWN, ((RowUsbPacket)well.ToCloudHubPacket(service, 1)).RightIcon);

            calls.RemoveAt(1);
            // With one call left, Sync must report RefreshUi, and the rebuilt row shows a blank
            // right icon.
            Assert.True(well.Sync(service).HasFlag(CloudHubCallWellSyncResult.RefreshUi));
            Assert.Equal((byte)Icon.BLANK, ((RowUsbPacket)well.ToCloudHubPacket(service, 1)).RightIcon);
        }

        [Fact]
        public void TheHeldPbxLegAsksForItsRowAndNavigatorsWhenDiallingStarts()
        {
            var call = new CallModel(Pbx.CallManagerTests.Fake.Of<DrameNix.Common.Components.UserPreferences.IUserPreferenceCacheService>(), Fake.Of<ITaskFactory>(), null,
                Fake.Of<C9CallTypes.Pbx.Contracts.Services.CallManager.ICallManager>(), Fake.Of<DrameNix.Common.Components.Audio.IAudioDeviceManager>(), 0,
                Fake.Of<DrameNix.Common.Components.Extension.IExtensionInfoCacheService>(), Fake.Of<ILogService>());
            var leg1 = new PbxConnection(call, AudioDeviceTarget.LeftHandset, PbxInvokeMode.Leg);
            var item = new PbxTransferConferenceLeg1CallWellItem(Fake.Of<ILogService>(), leg1, AudioDeviceTarget.LeftHandset, Fake.Of<IPbxManager>(), Fake.Of<ICloudHubService>(), Fake.Of<ITaskFactory>());
            // Read through the storage fake at each Sync; an empty entry stands for no dialling.
            var entry = "";
            var storage = Fake.Of<ICloudHubStorage>((n, a) => n switch
            {
                "get_DialPadDevice" => AudioDeviceTarget.LeftHandset,
                "get_DialPadEntry" => entry,
                _ => null
            });
            var service = Fake.Of<ICloudHubService>((n, a) => n == "get_Storage" ? storage : null);
            var well = new PbxCloudHubTransferConferenceLeg1CallWell(Fake.Of<ILogService>(), item, Fake.Of<ITaskFactory>());
            well.Sync(service);

            // Changing the entry from "" to "5" between syncs is the start of dialling.
            entry = "5";

            var both = CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators;
            // Masking with both flags checks that both are set while ignoring any other flag Sync
            // returns.
            Assert.Equal(both, well.Sync(service) & both);
        }

        [Fact]
        public void TheHighSpeedModeReadsAsUnknownBeforeTheHubControllerIsCreated()
        {
            var log = Fake.Of<ILogService>();
            // Real storage and mode factory, but no device controller has been created yet.
            var service = Fake.Build<CloudHubService>(log, new CloudHubStorage(), new CloudHubModeFactory(log));

            Assert.Null(service.CurrentCloudHubHighSpeedMode);
        }
    }
}
