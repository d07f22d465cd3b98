/*
 * Holds one board position's settings: id, index, latch and pin flags, and mapping type. Page,
 * position-on-page and button-box index are derived from BoardIndex through ButtonBox and
 * TraderButton. MakeButtonFromMapping builds a fresh T from these values.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.Usb;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew
{
    public class Mapping<T> : IMapping where T : IButtonBoardButton, new()
    {
        public Mapping(ILogService logService, string id, int index, bool isLatching, bool isPinned, MappingType type)
        {
            LogService = logService;
            Id = id;
            BoardIndex = index;
            IsLatching = isLatching;
            IsPinned = isPinned;
            Type = type;
        }

        public ILogService LogService { get; }
        public string Id { get; }
        public int BoardIndex { get; }
        /// <summary>
        /// A negative BoardIndex, as given to ad hoc intercoms, passes through unchanged; e.g. -2
        /// gives PageIndex, ButtonBoxIndex and OnPage of -2.
        /// </summary>
        public int PageIndex => BoardIndex < 0 ? BoardIndex : ButtonBox.RelativeIndex(OnPage, BoardIndex);
        public int ButtonBoxIndex => BoardIndex < 0 ? BoardIndex : TraderButton.ToButtonBoxIndex(BoardIndex);
        public int OnPage => BoardIndex < 0 ? BoardIndex : ButtonBox.ToPage(BoardIndex);
        public bool IsLatching { get; }
        public bool IsPinned { get; }
        public MappingType Type { get; }

        /// <summary>
        /// Each call creates and initializes a new button instance.
        /// </summary>
        public IButtonBoardButton MakeButtonFromMapping()
        {
            return new T().Initialize(this);
        }
    }
}
