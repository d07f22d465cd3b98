/*
 * Checks that adding a button while focus mode is being applied does not block or skip the buttons
 * already being updated. The first button holds the store inside its focus callback until a third
 * button has been added. The second button must still receive focus afterwards.
 */
using System.Threading;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Tests.Components;
using QuabeVia.Components.DialBoard;
using Xunit;

namespace DrameNix.Tests.DialBoard
{
    /// <summary>
    /// Combines both interfaces so that one fake can be added to the store as a button and also
    /// receive focus changes.
    /// </summary>
    public interface IFocusableButton : IButtonDialPadItem, IFocusModeFocusable
    {
    }

    public class ButtonStoreFocusModeTests
    {
        [Fact]
        public void A_button_added_while_focus_mode_is_being_applied_does_not_stop_the_other_buttons_getting_it()
        {
            // Only the board's Factory answers, with a factory whose CurrentMode is a fake mode;
            // every other call returns null.
            var board = Fake.Of<IButtonBoardService>((name, args) => name == "get_Factory"
                ? Fake.Of<IButtonBoardModeFactory>((n, a) => n == "get_CurrentMode" ? Fake.Of<IButtonBoardMode>() : null) : null);
            var store = Fake.Build<ButtonStore>(new ConnectionStore(), new ConcurrentActionQueueFactory(), board);

            using var applying = new ManualResetEventSlim();
            using var added = new ManualResetEventSlim();
            using var secondGotIt = new ManualResetEventSlim();
            using var bothAdded = new CountdownEvent(2);
            var first = Fake.Of<IFocusableButton>((name, args) =>
            {
                // A false focus change arrives as each button is added; the test waits for both of
                // them before turning focus mode on.
                if (name == "OnFocusChanged" && !(bool)args[0]) bothAdded.Signal();
                // The first button stays inside its focus-on callback until the test has added
                // another button, so the add overlaps the application.
                if (name == "OnFocusChanged" && (bool)args[0]) { applying.Set(); added.Wait(5000); }
                return null;
            });
            var second = Fake.Of<IFocusableButton>((name, args) =>
            {
                if (name == "OnFocusChanged" && !(bool)args[0]) bothAdded.Signal();
                if (name == "OnFocusChanged" && (bool)args[0]) secondGotIt.Set();
                return null;
            });
            store.AddButton(first);
            store.AddButton(second);
            Assert.True(bothAdded.Wait(5000));

            store.FocusMode = true;
            Assert.True(applying.Wait(5000));
            // This button is added while the first button is still held inside
            // OnFocusChanged(true).
            store.AddButton(Fake.Of<IFocusableButton>());
            added.Set();

            Assert.True(secondGotIt.Wait(5000));
        }
    }
}
