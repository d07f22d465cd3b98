namespace C9ButtonBoard.Contracts.Services.Usb
{
    public interface IUsbPacketEventFilter
    {
        /// <summary>
        /// If button on key MEMORY is in BlinkingA state for more than two secs since it was pressed, return VK code for MEMORY. Otherwise return VK code for U key,
        /// which is the key pressed alongside MEMORY to indicate to the device to turn off blinking of button
        /// </summary>
        uint ModifyStuckButton(ButtonMapAccumulator buttons, int currentPage = 0);
    }
}
