/*
 * Tests two key presses on the button board: the conference key and a CDT speed-dial key. Both
 * build the board service and its collaborators with Fake.Of, which answers each member by name
 * through a lambda. Only the members a press reads get values, and everything else returns null.
 * The conference test records the PBX index each InvokePbxButtonPressed call carries, and the
 * speed-dial test records what the line's invoke command receives.
 */
using System.Collections.Generic;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.States;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Elements.Buttons.Function;
using C9ButtonBoard.Modes;
using C9CallTypes.CloudDialTone.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using MineTra.Contracts;
using Prism.Commands;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoardConferenceAndSpeedDialKeyTests
    {
        // The conference key is drawn only for click-to-call with conference type 1; under another
        // product it is drawn empty, and a press on it starts no conference.
        [Theory]
        [InlineData(General.ClickToCallProduct, new[] { 10003 })]
        [InlineData(General.CloudDialToneProduct, new int[0])]
        public void TheConferenceKeyStartsAConferenceOnlyWhereItIsDrawn(string product, int[] expected)
        {
            var pressed = new List<int>();
            // Only the product differs between the two rows. The conference type stays 1 in both.
            var preferences = Fake.Of<IUserPreferenceCacheService>((n, a) => n switch
            {
                "get_General" => new General { DialToneProducts = product },
                "get_Pbx" => new DrameNix.Common.Components.UserPreferences.Pbx { ConferenceType = 1 },
                _ => null
            });
            var board = Fake.Of<IButtonBoardService>((n, a) =>
            {
                if (n == "get_UserPreferenceCacheService") return preferences;
                // The fake records the index and then falls through to return null, the same
                // answer it gives every other member.
                if (n == "InvokePbxButtonPressed") pressed.Add(((PbxButtonPressedParameter)a[0]).Index);
                return null;
            });

            // The press is sent with true, which is key down, as in the speed-dial test.
            new ButtonBoardConferenceButton().OnButtonPressed(board, new ButtonBoardStandardMode(Fake.Of<ILogService>()), true);

            // Click to call yields exactly one press, at index 10003, and the other product yields
            // none.
            Assert.Equal(expected, pressed);
        }

        // With a handset preselected, one press of a CDT speed-dial key (key down, then key up)
        // invokes the line once.
        [Fact]
        public void OnePressOfACdtSpeedDialKeyWithAPreselectedHandsetInvokesTheLineOnce()
        {
            var invoked = new List<object>();
            // A DelegateCommand<object> that adds its parameter to the list, so each execution
            // leaves one entry holding the device it was given.
            var speedDial = Fake.Of<ICdtSpeedDialViewModel>((n, a) => n == "get_InvokeCommand" ? new DelegateCommand<object>(invoked.Add) : null);
            var cache = Fake.Of<ITraderButtonStateCache>((n, a) => n == "get_ButtonViewModel" ? speedDial : null);
            // The key's mapping id is sd1. The state service fake returns the same cache whatever
            // id it is asked for.
            var key = Fake.Of<IButtonBoardButton>((n, a) => n == "get_Mapping" ? Fake.Of<IMapping>((m, b) => m == "get_Id" ? "sd1" : null) : null);
            var board = Fake.Of<IButtonBoardService>((n, a) => n switch
            {
                "get_StateService" => Fake.Of<IButtonStateService>((m, b) => m == "GetButtonStateCache" ? cache : null),
                "get_AudioDeviceManager" => Fake.Of<IAudioDeviceManager>((m, b) => m == "get_PreSelectedDevice" ? AudioDeviceTarget.LeftHandset : null),
                _ => null
            });
            var mode = new ButtonBoardStandardMode(Fake.Of<ILogService>());

            mode.OnTraderButtonPressed(key, board, true);
            mode.OnTraderButtonPressed(key, board, false);

            // There is exactly one entry, so only one of the two calls ran the command, and it
            // passed the preselected left handset.
            Assert.Equal(new object[] { AudioDeviceTarget.LeftHandset }, invoked);
        }
    }
}
