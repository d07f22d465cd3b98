using DrameNix.Common.Components.Logging;
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;
using C9ButtonBoard.Contracts.Common;

namespace C9ButtonBoard.Contracts
{
    using DrameNix.Contracts;

    /// <summary>
    /// Static class for managing pages and Print data
    /// </summary>
    public static class ButtonBox
    {
        public const int MaxCharsPerLine = 8;
        private static readonly ILogService Logger = DrameNix.Common.Components.Logging.LogService.Instance;

        /// <summary>
        /// Work out starting index of page for given page number
        /// </summary>
        /// <param name="pageNumber">number of page</param>
        /// <returns>Index value</returns>
        public static int StartIndex(int pageNumber)
        {
            // Pages are 1-based with 24 buttons each and button indexes start at 1: page 1 covers
            // 1-24, page 2 covers 25-48.
            return ((pageNumber - 1) * C9ButtonBoardConstants.ButtonCount) + 1;
        }

        /// <summary>
        /// Returns true if given index applies to page number
        /// </summary>
        public static bool InRange(int index, int pageNumber)
        {
            return index >= StartIndex(pageNumber) && index < StartIndex(pageNumber) + C9ButtonBoardConstants.ButtonCount;
        }

        /// <summary>
        /// Determines the page number an index is on
        /// </summary>
        public static int ToPage(int index)
        {
            // Inverse of StartIndex: index 24 is page 1, index 25 is page 2. Index 0 or below
            // gives page 1 or less because integer division truncates toward zero.
            return ((index - 1) / C9ButtonBoardConstants.ButtonCount) + 1;
        }

        /// <summary>
        /// provides iterable of all button indexes on given page
        /// </summary>
        /// <returns>Iterator of int</returns>
        public static IEnumerable<int> ViewableRange(int pageNumber)
        {
            return Enumerable.Range(StartIndex(pageNumber), C9ButtonBoardConstants.ButtonCount);
        }

        /// <summary>
        /// Work out the index relative to the page, always returns a value between -1 and max buttons per page
        /// </summary>
        /// <param name="pageNumber">page</param>
        /// <param name="index">actual index</param>
        public static int RelativeIndex(int pageNumber, int index)
        {
            // -1 means the index is not on this page; callers must check for it before using the
            // result as a position.
            if (!InRange(index, pageNumber))
            {
                return -1;
            }

            // Result is 1-based within the page: index 25 on page 2 gives 1, index 48 gives 24.
            return index - StartIndex(pageNumber) + 1;
        }

        /// <summary>
        /// maps an index onto the same position on the given page
        /// </summary>
        /// <returns>index on the given page</returns>
        public static int GetReplacementIndex(int pageNumber, int index)
        {
            // Keeps the position within the page and moves it to the given page: index 27 (page 2,
            // position 3) on page 1 gives 3, on page 3 gives 51.
            return ((index - 1) % C9ButtonBoardConstants.ButtonCount) + ((pageNumber - 1) * C9ButtonBoardConstants.ButtonCount) + 1;
        }

        /// <summary>
        /// Build packet
        /// </summary>
        public static clo_packet_button_box_t GetButton(string name, int index, ILogService logService)
        {
            // A null name gives an all-default packet, so command and index are zero as well.
            if (name is null)
            {
                logService.Error("BB default packet returned");
                return default(clo_packet_button_box_t);
            }

            var btn = new clo_packet_button_box_t
            {
                command = 0x51, //button_box command
                index = (byte) index,
            };
            // Wrapped text goes to lines 2 and 3; line 1 and line 4 are left for other content
            // such as the extension in GetButtonEx.
            var parts = name.ButtonBoxText(ButtonBox.MaxCharsPerLine).ToList();
            btn.line2_text = parts.Count > 0 ? parts[0] : "";
            btn.line3_text = parts.Count > 1 ? parts[1] : "";
            return btn;
        }

        public static clo_packet_button_box_t GetMenuButton(string name, int index)
        {
            if (name is null)
            {
                return default(clo_packet_button_box_t);
            }

            var btn = new clo_packet_button_box_t
            {
                command = 0x51, //button_box command
                index = (byte)index,
            };

            // name is a string 4 "sub-strings" separated by commas and mapped to lines 1-4
            string[] parts = name.Split(',');

            for (int i = 0; i < 4 && i < parts.Length; i++)
            {
                if (i == 0) // part of 'name' to be mapped to line 1 of buuton
                {
                    if (parts[i].Length > ButtonBox.MaxCharsPerLine)
                    {
                        btn.line1_text = parts[i].Substring(0, ButtonBox.MaxCharsPerLine);
                    }
                    else
                    {
                        btn.line1_text = parts[i];
                    }
                }
                else if (i == 1) // part of 'name' to be mapped to line 2 of buuton
                {
                    if (parts[i].Length > ButtonBox.MaxCharsPerLine)
                    {
                        btn.line2_text = parts[i].Substring(0, ButtonBox.MaxCharsPerLine);
                    }
                    else
                    {
                        btn.line2_text = parts[i];
                    }
                }
                else if (i == 2) // part of 'name' to be mapped to line 3 of buuton
                {
                    if (parts[i].Length > ButtonBox.MaxCharsPerLine)
                    {
                        btn.line3_text = parts[i].Substring(0, ButtonBox.MaxCharsPerLine);
                    }
                    else
                    {
                        btn.line3_text = parts[i];
                    }
                }
                else if (i == 3) // part of 'name' to be mapped to line 4 of buuton
                {
                    if (parts[i].Length > ButtonBox.MaxCharsPerLine)
                    {
                        btn.line4_text = parts[i].Substring(0, ButtonBox.MaxCharsPerLine);
                    }
                    else
                    {
                        btn.line4_text = parts[i];
                    }
                }
            }

            return btn;
        }

        public static clo_packet_button_box_t GetButtonEx(string name, string extension, int index, ILogService logService)
        {
            var btn = GetButton(name, index, logService);
            // The extension replaces line 4 without being cut to MaxCharsPerLine, unlike the menu
            // lines.
            if (!string.IsNullOrEmpty(extension))
            {
                btn.line4_text = extension;
            }
            return btn;
        }
    }
}
