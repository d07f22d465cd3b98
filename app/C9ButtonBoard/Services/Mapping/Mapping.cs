using System;
using JetBrains.Annotations;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.USB;
using C9CallTypes.Pbx.Contracts;
using C9Logging.Contracts;

namespace C9ButtonBoard.Services.Mapping
{
    /// <summary>
    /// Describes one button's binding; the button type T is created fresh by MakeButtonFromMapping,
    /// so it needs a parameterless constructor.
    /// </summary>
    public class Mapping<T> :IMapping where T : IButtonBoardButton, new()
    {
        public Mapping(ILogService logService, [CanBeNull] string id, int index, bool isLatching,
            bool isPinned, MappingType type)
        {
            LogService = logService;
            Id = id;
            BoardIndex = index;
            IsLatching = isLatching;
            IsPinned = isPinned;
            Type = type;
        }


        public ILogService LogService { get; }

        /// <summary>
        /// c9ref
        /// </summary>
        [CanBeNull]
        public string Id { get; }

        /// <summary>
        /// Index on the all pages {0..60}
        /// </summary>
        public int BoardIndex { get; }

        /// <summary>
        /// Index on the active page {0..28}, -1 means the button is not currently on the active page
        /// </summary>
        public int PageIndex { get {
                // A negative board index marks a mapping with no board position; it is passed
                // through unchanged rather than converted.
                if (BoardIndex < 0)
                {
                    return BoardIndex;
                }

                return ButtonBox.RelativeIndex(OnPage, BoardIndex);
            } }

        /// <summary>
        /// Index on all button boxes {0..59}
        /// </summary>
        public int ButtonBoxIndex {
            get {
                // Same pass-through as PageIndex: a negative board index is returned as is, never
                // translated into a button box index.
                if (BoardIndex < 0)
                {
                    return BoardIndex;
                }

                return TraderButton.ToButtonBoxIndex(BoardIndex);
            }
        }

        public int OnPage {
            get
            {
                // Negative board indexes are returned unchanged here too, so callers see the same
                // negative value from OnPage, PageIndex and ButtonBoxIndex.
                if (BoardIndex < 0)
                {
                    return BoardIndex;
                }
                
                return ButtonBox.ToPage(BoardIndex);
            }
        }

        public bool IsLatching { get; }

        /// <summary>
        /// True: a pinned button remains lit for routed transmissions even when a new transmission sweeps over
        /// False: a non-pinned button only remains lit for its own transmissions
        /// </summary>
        public bool IsPinned { get; }

        public MappingType Type { get; }

        /// <summary>
        /// Each call builds a new button instance from this mapping, so repeated calls do not share
        /// state.
        /// </summary>
        public IButtonBoardButton MakeButtonFromMapping()
        {
            return new T().Initialize(this);
        }
        
    }

    public class RawMapping : IRawMapping
    {
        public RawMapping(int index, bool isLatching, bool isPinned)
        {
            Index = index;
            IsLatching = isLatching;
            IsPinned = isPinned;
        }

        public int Index { get; }

        public bool IsLatching { get; }

        public bool IsPinned { get; }
        
    }
}
