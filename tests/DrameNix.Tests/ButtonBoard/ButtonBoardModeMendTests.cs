using System.Linq;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Modes;
using C9ButtonBoard.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoardModeMendTests
    {
        [Fact]
        public void TheTransferKeyWithNoActiveCallArmsTheTransfer()
        {
            PbxButtonPressedParameter pressed = null;
            var storage = new ButtonBoardButtonStorage { IsPbxRegistered = true };
            var board = Fake.Of<IButtonBoardService>((n, a) => n switch
            {
                "get_Storage" => storage,
                "get_AudioDeviceManager" => Fake.Of<IAudioDeviceManager>(),
                "InvokePbxButtonPressed" => pressed = (PbxButtonPressedParameter)a[0],
                _ => null
            });

            new ButtonBoardStandardMode(Fake.Of<ILogService>()).OnAuxTransferToggled(board, true);

            Assert.Equal(10002, pressed.Index);
            Assert.Null(pressed.CallModel);
        }

    }
}
