/*
 * Pairs each press event with an Invoke method: one carries the board index, a key-down flag and a
 * float flag, the other a PBX parameter object.
 */
using C9ButtonBoard.Contracts.Services.Pbx;
using System;

namespace C9ButtonBoard.Contracts
{
    public interface IButtonPressedService
    {
        event Action<int, bool, bool> ButtonPressed;
        event Action<PbxButtonPressedParameter> PbxButtonPressed;

        void InvokeButtonPressed(int boardIndex, bool isKeyDown, bool isFloat);
        void InvokePbxButtonPressed(PbxButtonPressedParameter parameter);
    }
}
