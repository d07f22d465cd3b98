using System.Collections.Generic;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Elements.Buttons.Function;
using C9ButtonBoard.Modes;
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoardCallTypesMend42Tests
    {
        // The conference key is drawn only for click-to-call with conference type 1; under another
        // product it is drawn empty, and a press on it starts no conference.
        [Theory]
        [InlineData(General.ClickToCallProduct, new[] { 10003 })]
        [InlineData(General.CloudDialToneProduct, new int[0])]
        public void TheConferenceKeyStartsAConferenceOnlyWhereItIsDrawn(string product, int[] expected)
        {
            var pressed = new List<int>();
            var preferences = Fake.Of<IUserPreferenceCacheService>((n, a) => n switch
            {
                "get_General" => new General { DialToneProducts = product },
                "get_Pbx" => new DrameNix.Common.Components.UserPreferences.Pbx { ConferenceType = 1 },
                _ => null
            });
            var board = Fake.Of<IButtonBoardService>((n, a) =>
            {
                if (n == "get_UserPreferenceCacheService") return preferences;
                if (n == "InvokePbxButtonPressed") pressed.Add(((PbxButtonPressedParameter)a[0]).Index);
                return null;
            });

            new ButtonBoardConferenceButton().OnButtonPressed(board, new ButtonBoardStandardMode(Fake.Of<ILogService>()), true);

            Assert.Equal(expected, pressed);
        }
    }
}
