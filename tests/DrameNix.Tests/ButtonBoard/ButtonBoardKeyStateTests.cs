/*
 * Tests the button state service's change detection and the print packet of a ring-down key. Line
 * builds a trader button state cache that holds one ring-down state as both its current and
 * previous state, labelled Desk, with 5 and no audio device. The log is a Server proxy, which
 * ignores log calls.
 */
using System.Reflection;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Elements.Buttons.Cache;
using C9ButtonBoard.Elements.Buttons.CallType;
using C9ButtonBoard.Services.States;
using C9Logging.Contracts;
using C9StateMachine;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoardKeyStateTests
    {
        private static readonly ILogService Log = DispatchProxy.Create<ILogService, ButtonBoardConfigurationTests.Server>();

        private static TraderButtonStateCache<RingDownState> Line(RingDownState state, bool isPrivate = false) =>
            new TraderButtonStateCache<RingDownState>(state, state, "Desk", 5, AudioDeviceTarget.None, isPrivate, false, null);

        [Fact]
        public void AKeyIsRedrawnOnlyWhenItsLineChanges()
        {
            var states = new ButtonStateService(Log);
            states.ButtonStates["R1"] = Line(RingDownState.Idle);

            // The same states as the cached ones return false, so there is nothing to redraw.
            Assert.False(states.UpdateButtonState("R1", RingDownState.Idle, RingDownState.Idle, "Desk", 5, AudioDeviceTarget.None, false));
            // A new current state returns true and is stored in the cache.
            Assert.True(states.UpdateButtonState("R1", RingDownState.URing, RingDownState.Idle, "Desk", 5, AudioDeviceTarget.None, false));
            Assert.Equal(RingDownState.URing, states.GetButtonStateCache<RingDownState>("R1").CurrentState);
            // A line the board does not show is not drawn.
            Assert.False(states.UpdateButtonState("R9", RingDownState.URing, RingDownState.Idle, "Desk", 5, AudioDeviceTarget.None, false));
            // Asking for the R1 cache with the intercom state type gives null, so the lookup is
            // typed by state as well as by key.
            Assert.Null(states.GetButtonStateCache<IntercomState>("R1"));
        }

        [Fact]
        public void ARingDownKeyShowsItsLinesState()
        {
            // A private idle line gets a dark blue background and a P in its first text line, and
            // its fourth line ends with RD.
            var idle = ButtonBoardRingDownButton.GeneratePrintPacket(Line(RingDownState.Idle, true), 6, Log, null);
            Assert.Equal(Colors.color_darkblue, idle.bkg_rgb_off);
            Assert.Equal("      P ", idle.line1_text);
            Assert.EndsWith("RD", idle.line4_text);

            // An offline line is drawn on black.
            Assert.Equal(Colors.color_black, ButtonBoardRingDownButton.GeneratePrintPacket(Line(RingDownState.Offline), 6, Log, null).bkg_rgb_off);
        }
    }
}
