/*
 * Tests that a pressed key reaches the call it belongs to. Board is a DispatchProxy that other
 * test classes also use. It answers the members named in Parts and records every other call, with
 * its arguments, into a list the caller owns, so several fakes can write into one ordered record.
 * The group test drives the mode's raw press path from a key bit. The ring-down test builds a real
 * RingDownViewModel from fakes and reads its log to see that the press arrived.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Elements.Buttons.CallType;
using C9ButtonBoard.Modes;
using C9ButtonBoard.Services;
using C9ButtonBoard.Services.Mapping;
using C9Logging.Contracts;
using C9CallTypes.Group.Contracts;
using System.Linq;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services.States;
using C9CallTypes.RingDown;
using DrameNix.Common.Components.Audio;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoardPressTests
    {
        /// <summary>The board service and a group: hands out the members named in Parts and records every other call.</summary>
        public class Board : DispatchProxy
        {
            /// <summary>
            /// Keyed by member name without the get_ prefix.
            /// </summary>
            public Dictionary<string, object> Parts = new Dictionary<string, object>();
            public List<string> Calls = new List<string>();

            public static T Of<T>(Dictionary<string, object> parts, List<string> calls)
            {
                // The non-generic Create takes runtime types, so Of can serve any interface T.
                var proxy = (Board)DispatchProxy.Create(typeof(T), typeof(Board));
                proxy.Parts = parts;
                proxy.Calls = calls;
                return (T)(object)proxy;
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // Strips get_ so that a getter is looked up by its property's name. Setters keep
                // set_, so they are never found in Parts and are always recorded, as the
                // set_Enabled entries in the hub test show.
                var name = method.Name.Replace("get_", "");
                if (Parts.TryGetValue(name, out var part)) return part;
                // An entry is the name followed by the arguments joined by commas, for example
                // InvokeButtonPressed(13,True,False). A null argument shows as nothing, hence the
                // empty slot in HardwarePress(True,ButtonBoard,True,,False).
                Calls.Add($"{name}({string.Join(",", args ?? new object[0])})");
                var type = method.ReturnType;
                // A value-type return gets its default, so a bool or int call does not fail
                // unboxing null. Void and reference types get null.
                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        [Fact]
        public void APressedGroupKeyStartsTheGroupsCall()
        {
            var log = DispatchProxy.Create<ILogService, ButtonBoardConfigurationTests.Server>();
            var calls = new List<string>();
            var group = Board.Of<IGroupDialPadItem>(new Dictionary<string, object>(), calls);
            var storage = new ButtonBoardButtonStorage();
            // GetGroupById answers with the group fake whatever id is asked for. Storage is the
            // real storage object, so the mapped key can be found in it.
            var board = Board.Of<IButtonBoardService>(new Dictionary<string, object> { ["Storage"] = storage, ["GetGroupById"] = group }, calls);
            // Board index 13 holds the latching key of group G2, as the mapping service maps a saved group key.
            storage.CurrentButtons.Add(new Mapping<ButtonBoardGroupButton>(log, "G2", 13, true, false, MappingType.GroupCode).MakeButtonFromMapping());

            // Key bit 0 on page 1 is board index 13.
            new ButtonBoardStandardMode(log).PressButton(0, board, true);

            // Both fakes write into the shared calls list: the board's invoke comes first, then
            // the group's hardware press.
            Assert.Equal(new[] { "InvokeButtonPressed(13,True,False)", "HardwarePress(True,ButtonBoard,True,,False)" }, calls);
        }

        [Fact]
        public void APressedRingDownKeyReachesTheRingDown()
        {
            var logs = Fake.Of<ILogService>();
            var of = typeof(Fake).GetMethod(nameof(Fake.Of));
            var ctor = typeof(RingDownViewModel).GetConstructors().Single();
            // Each constructor parameter except the log gets a fake from the generic Fake.Of,
            // called by reflection with a single null argument. The log is the fake whose calls
            // are read back later.
            var ringDown = ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType == typeof(ILogService) ? logs
                : of.MakeGenericMethod(p.ParameterType).Invoke(null, new object[] { null })).ToArray());
            // The mapping is rd1, at board index 5 and latching. The mapping service maps index 5
            // to this same mapping.
            var mapping = Fake.Of<IMapping>((n, a) => n switch { "get_Id" => "rd1", "get_BoardIndex" => 5, "get_IsLatching" => true, _ => null });
            var cache = Fake.Of<ITraderButtonStateCache>((n, a) => n == "get_ButtonViewModel" ? ringDown : null);
            var board = Fake.Of<IButtonBoardService>((n, a) => n switch
            {
                "get_StateService" => Fake.Of<IButtonStateService>((m, b) => m == "GetButtonStateCache" ? cache : null),
                "get_MappingService" => Fake.Of<IButtonBoardMappingService>((m, b) => m == "get_Mappings" ? new Dictionary<int, IMapping> { [5] = mapping } : null),
                "get_AudioDeviceManager" => Fake.Of<IAudioDeviceManager>(),
                _ => null
            });

            new ButtonBoardStandardMode(DispatchProxy.Create<ILogService, ButtonBoardConfigurationTests.Server>())
                .OnTraderButtonPressed(Fake.Of<IButtonBoardButton>((n, a) => n == "get_Mapping" ? mapping : null), board, true);

            // The key reaches the ring-down's invoke, which weighs the press against the line's state.
            Assert.Contains(Fake.CallsOf(logs), c => c.Name == nameof(ILogService.Info) && c.Args[0] as string == "Button pressed state=Offline");
        }
    }
}
