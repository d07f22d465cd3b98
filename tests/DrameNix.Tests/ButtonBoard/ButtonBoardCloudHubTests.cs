/*
 * Tests how the device interop service reacts when the hub connects and then leaves, and how the
 * audio device adapter classifies devices by name. A DispatchProxy container hands the service
 * board fakes from ButtonBoardPressTests.Board. Those fakes record every call their parts do not
 * answer into one shared list, so the test can check the order of the enable and visibility calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Wpf.Settings;
using DrameNix.Common.Components.Audio;
using Prism.Ioc;
using QuabeVia.Components.ButtonBoard;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoardCloudHubTests
    {
        /// <summary>The container: resolves each type to the object given for it.</summary>
        public class Container : DispatchProxy
        {
            /// <summary>
            /// Keyed by the requested type. A type that is not in the map makes Invoke throw
            /// KeyNotFoundException.
            /// </summary>
            public Dictionary<Type, object> Types;

            /// <summary>
            /// Whatever container method is called, its first argument is treated as the type to
            /// resolve.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => Types[(Type)args[0]];
        }

        [Fact]
        public void AConnectedCloudHubHidesAndDisablesTheBoardAndItsLeavingGivesItBack()
        {
            var calls = new List<string>();
            // get_CloudHubConnected is answered from parts as true, so the board service reports
            // that a hub is present. The setters are not in parts, so they are recorded.
            var parts = new Dictionary<string, object> { ["CloudHubConnected"] = true };
            // DispatchProxy.Create returns the interface type, so the double cast through object
            // is needed to reach the Container field.
            var container = (Container)(object)DispatchProxy.Create<IContainerProvider, Container>();
            container.Types = new Dictionary<Type, object>
            {
                [typeof(IButtonBoardService)] = ButtonBoardPressTests.Board.Of<IButtonBoardService>(parts, calls),
                [typeof(IButtonBoardViewModel)] = ButtonBoardPressTests.Board.Of<IButtonBoardViewModel>(new Dictionary<string, object>(), calls),
            };
            var interop = new Cloud9DeviceInteropService((IContainerProvider)(object)container);

            interop.CloudHubOnAnyDeviceConnected(true);
            interop.CloudHubOnAnyDeviceConnected(false);

            // The board service answers that its board is usable again.
            Assert.Equal(new[] { "set_Enabled(False)", "set_Visible(False)", "set_Enabled(True)", "set_Visible(True)" }, calls);
        }

        [Fact]
        public void AnAudioDeviceIsKnownByTheNamesTheHubAndHandsetsGiveAndNoDeviceIsAGooseneck()
        {
            var left = new WindowAudioDeviceAdapter("Speakers (CloudHub Left)", "{1}");
            var handset = new WindowAudioDeviceAdapter("Microphone (Dalmemex Handset)", "{2}");

            // The left hub speaker name matches only the left-hand-side check and none of the
            // other three.
            Assert.Equal((true, false, false, false), (left.IsCloudHubLhs, left.IsCloudHubRhs, left.IsCloudHubMic, left.IsC9Handset));
            Assert.Equal((true, false), (handset.IsC9Handset, handset.IsCloudHubLhs));
            Assert.False(left.IsC9GooseNeck || handset.IsC9GooseNeck);
        }
    }
}
