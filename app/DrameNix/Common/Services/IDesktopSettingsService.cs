/*
 * Answers whether USB input is disabled in the desktop settings.
 */
namespace DrameNix.Common.Services
{
    public interface IDesktopSettingsService
    {
        bool IsUsbInputDisabled();
    }
}
