/*
 * Shared base for cloud dial tone keys, adding extension and text helpers on top of
 * ButtonBoardTraderButtonBase.
 */
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts;
using DrameNix.Common.Components.Extension;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public abstract class ButtonBoardCdtButtonBase : ButtonBoardTraderButtonBase
    {
        const int MaxCharsPerLine = 8;

        private static bool IsNotOutBoundExtension(IExtensionInfoCacheService extensionInfoCacheService, string extension)
        {
            // Returns true when no cached extension is both flagged outbound and equal to
            // extension. A null IsOutboundChannel counts as false, and an empty list gives true.
            return extensionInfoCacheService.Extensions.All(e => !e.IsOutboundChannel.GetValueOrDefault() || e.Extension != extension);
        }

        protected static void SetupLineTwoAndThreeText(string text, ref clo_packet_button_box_t packet)
        {
            // Only the first two chunks from ButtonBoxText are kept, and a missing chunk becomes
            // an empty string. The ref parameter lets the assignments reach the caller's packet.
            List<string> lines = text.ButtonBoxText(MaxCharsPerLine).ToList();
            packet.line2_text = lines.Count > 0 ? lines[0] : "";
            packet.line3_text = lines.Count > 1 ? lines[1] : "";
        }
    }
}
