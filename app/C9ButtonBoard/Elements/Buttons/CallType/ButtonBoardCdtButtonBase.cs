namespace C9ButtonBoard.Elements.Buttons.CallType
{
    using System.Collections.Generic;
    using System.Linq;
    using Contracts.USB;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Extension;

    public abstract class ButtonBoardCdtButtonBase : ButtonBoardTraderButtonBase
    {
        private const int MaxCharsPerLine = 8;

        private static bool IsNotOutBoundExtension(IExtensionInfoCacheService extensionInfoCacheService, string extension)
        {
            // A null outbound flag counts as not outbound. The result is true whenever no cached
            // entry is both outbound and equal to this extension.
            return !extensionInfoCacheService.Extensions.Any(e => e.IsOutboundChannel.GetValueOrDefault() && e.Extension == extension);
        }

        protected static void SetupLineTwoAndThreeText(string text, ref clo_packet_button_box_t packet)
        {
            // Only the first two pieces are used: a missing piece leaves its line as an empty
            // string, and any further pieces are dropped.
            var texts = text.ButtonBoxText(MaxCharsPerLine).ToList();
            packet.line2_text = texts.Count > 0 ? texts[0] : "";
            packet.line3_text = texts.Count > 1 ? texts[1] : "";
        }
    }
}
