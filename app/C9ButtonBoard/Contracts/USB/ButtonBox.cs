using C9ButtonBoard.Contracts.Common;
using C9Logging.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace C9ButtonBoard.Contracts.USB
{
    public static class ButtonBox
    {
        /// <summary>
        /// Width used when wrapping or cutting each text line; UsbConstants.CLO_MAX_CHAR_PER_LINE
        /// holds 9, but ButtonBox uses this 8 instead.
        /// </summary>
        public const int MaxCharsPerLine = 8;
        /// <summary>
        /// Page 1 starts at 1, page 2 at 25 and page 3 at 49; page 0 would give -23.
        /// </summary>
        public static int StartIndex(int pageNumber) => ((pageNumber - 1) * C9ButtonBoardConstants.ButtonCount) + 1;
        /// <summary>
        /// Half-open range: on page 2, indexes 25 through 48 are in and 49 is out.
        /// </summary>
        public static bool InRange(int index, int pageNumber) => index >= StartIndex(pageNumber) && index < StartIndex(pageNumber) + C9ButtonBoardConstants.ButtonCount;

        /// <summary>
        /// Inverse of StartIndex: 24 maps to page 1 and 25 to page 2; integer division truncates
        /// toward zero, so index 0 also lands on page 1.
        /// </summary>
        public static int ToPage(int index) => ((index - 1) / C9ButtonBoardConstants.ButtonCount) + 1;

        /// <summary>
        /// Declared on int, so it reads as page.ViewableRange(); page 2 yields 25 through 48.
        /// </summary>
        public static IEnumerable<int> ViewableRange(this int pageNumber) => Enumerable.Range(StartIndex(pageNumber), C9ButtonBoardConstants.ButtonCount);

        public static int RelativeIndex(int pageNumber, int index)
        {
            // -1 marks an index that is not on the page.
            if (!InRange(index, pageNumber)) return -1;

            // One-based slot within the page: page 2 with index 30 gives 6.
            return index - StartIndex(pageNumber) + 1;
        }

        /// <summary>
        /// Moves an index to the same slot on another page: index 30 (slot 6) moved onto page 3
        /// gives 5 + 48 + 1 = 54, whatever page the index came from.
        /// </summary>
        public static int GetReplacementIndex(int pageNumber, int index) => ((index - 1) % C9ButtonBoardConstants.ButtonCount) + (pageNumber - 1) * C9ButtonBoardConstants.ButtonCount + 1;

        public static clo_packet_button_box_t GetButton(string name, int index, ILogService logService)
        {
            // A null name is logged as an error and yields a packet whose fields stay at their
            // defaults, with no command or index set.
            if (name == null)
            {
                logService.Error("BB default packet returned");
                return new clo_packet_button_box_t();
            }

            // The command byte marks this as a button-box packet; the int index is cast to a byte,
            // so it keeps its value only within 0-255.
            var packet = new clo_packet_button_box_t
            {
                command = (byte)UsbConstants.CLO_PACKET_BUTTON_BOX,
                index = (byte)index
            };

            // ButtonBoxText always yields exactly two strings wrapped to eight characters;
            // line1_text and line4_text stay unset here.
            var strings = name.ButtonBoxText(MaxCharsPerLine).ToList();
            packet.line2_text = strings.Count > 0 ? strings[0] : "";
            packet.line3_text = strings.Count > 1 ? strings[1] : "";

            return packet;
        }

        public static clo_packet_button_box_t GetMenuButton(string name, int index)
        {
            // Unlike GetButton, a null name returns a default packet without logging anything.
            if (name == null)
            {
                return new clo_packet_button_box_t();
            }

            var packet = new clo_packet_button_box_t
            {
                command = (byte)UsbConstants.CLO_PACKET_BUTTON_BOX,
                index = (byte)index
            };

            // Each comma starts a new line: "Page,Up" puts "Page" on line1_text and "Up" on
            // line2_text.
            var lines = name.Split(',');

            // Only the first four pieces are used; a piece longer than eight characters is cut,
            // with no word wrapping.
            for (int i = 0; i < 4 && i < lines.Length; i++)
            {
                if (i == 0)
                {
                    if (lines[i].Length > MaxCharsPerLine)
                    {
                        packet.line1_text = lines[i].Substring(0, MaxCharsPerLine);
                    }
                    else
                    {
                        packet.line1_text = lines[i];
                    }
                }
                else if (i == 1)
                {
                    if (lines[i].Length > MaxCharsPerLine)
                    {
                        packet.line2_text = lines[i].Substring(0, MaxCharsPerLine);
                    }
                    else
                    {
                        packet.line2_text = lines[i];
                    }
                }
                else if (i == 2)
                {
                    if (lines[i].Length > MaxCharsPerLine)
                    {
                        packet.line3_text = lines[i].Substring(0, MaxCharsPerLine);
                    }
                    else
                    {
                        packet.line3_text = lines[i];
                    }
                }
                else if (i == 3)
                {
                    if (lines[i].Length > MaxCharsPerLine)
                    {
                        packet.line4_text = lines[i].Substring(0, MaxCharsPerLine);
                    }
                    else
                    {
                        packet.line4_text = lines[i];
                    }
                }
            }

            return packet;
        }

        public static clo_packet_button_box_t GetButtonEx(string name, string extension, int index, ILogService logService)
        {
            var packet = GetButton(name, index, logService);

            if (!string.IsNullOrEmpty(extension))
            {
                // The extension is copied in full, without the eight-character cut applied to the
                // name.
                packet.line4_text = extension;
            }

            return packet;
        }
    }
}
