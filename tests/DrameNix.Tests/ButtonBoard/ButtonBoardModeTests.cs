/*
 * Tests two mode reactions: the aux transfer toggle in standard mode and a go-to-page key in
 * ring-down privacy mode. Fakes answer members by name, and Fake.CallsOf reads back the calls a
 * fake received. This lets the tests check both what was set on storage and what the mode factory
 * was or was not asked to do.
 */
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Modes;
using C9ButtonBoard.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoardModeTests
    {
        [Fact]
        public void TheTransferKeyWithNoActiveCallArmsTheTransfer()
        {
            PbxButtonPressedParameter pressed = null;
            // PBX is registered and storage holds no active call, the case the test name
            // describes.
            var storage = new ButtonBoardButtonStorage { IsPbxRegistered = true };
            var board = Fake.Of<IButtonBoardService>((n, a) => n switch
            {
                "get_Storage" => storage,
                "get_AudioDeviceManager" => Fake.Of<IAudioDeviceManager>(),
                "InvokePbxButtonPressed" => pressed = (PbxButtonPressedParameter)a[0],
                _ => null
            });

            new ButtonBoardStandardMode(Fake.Of<ILogService>()).OnAuxTransferToggled(board, true);

            // The transfer press carries index 10002. It has no call model, since no call is
            // active.
            Assert.Equal(10002, pressed.Index);
            Assert.Null(pressed.CallModel);
        }

        [Fact]
        public void AGoToPageKeyInRingDownPrivacyStaysInPrivacy()
        {
            var storage = new ButtonBoardButtonStorage();
            var privacy = Fake.Of<IButtonBoardMode>((n, a) => n == "get_Mode" ? ButtonBoardMode.RingDownPrivacy : null);
            var factory = Fake.Of<IButtonBoardModeFactory>((n, a) => n == "get_CurrentMode" ? privacy : null);
            var board = Fake.Of<IButtonBoardService>((n, a) => n switch { "get_Storage" => storage, "get_Factory" => factory, _ => null });
            // The page number is read from the mapping id's text, so GOTO PAGE-2 moves to page 2.
            var mapping = Fake.Of<IMapping>((n, a) => n == "get_Id" ? "GOTO PAGE-2" : null);

            new ButtonBoardRingDownPrivacyMode(Fake.Of<ILogService>())
                .OnGoToPagePressed(Fake.Of<IButtonBoardButton>((n, a) => n == "get_Mapping" ? mapping : null), board, true);

            Assert.Equal(2, storage.CurrentPage);
            // There is no SetCurrentMode call, so the board stays in ring-down privacy. The
            // current mode is refreshed instead, to draw the new page.
            Assert.DoesNotContain(Fake.CallsOf(factory), c => c.Name == nameof(IButtonBoardModeFactory.SetCurrentMode));
            Assert.Contains(Fake.CallsOf(privacy), c => c.Name == nameof(IButtonBoardMode.Refresh));
        }
    }
}
