/*
 * Joins button board context, device and disposal with context initialization and an Open call
 * that returns bool.
 */
using C9ButtonBoard.Contracts.Services;
using System;

namespace C9ButtonBoard.Contracts.Services.Usb
{
    public interface IUsbServiceNew : IButtonBoardContext, IDisposable, IDevice
    {
        void InitializeContext(IButtonBoardService buttonBoardService);
        bool Open();
    }
}
