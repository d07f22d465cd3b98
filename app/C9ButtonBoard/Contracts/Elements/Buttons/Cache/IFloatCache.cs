using C9ButtonBoard.Contracts.Services.Mapping;
using MineTra.Contracts;


namespace C9ButtonBoard.Contracts.Elements.Buttons.Cache
{
    /// <summary>
    /// Interface for storing float button data
    /// </summary>
    public interface IFloatCache
    {
        int PrintIndex { get; set; }
        AudioDeviceTarget Device { get; }
        /// <summary>
        /// True when the mapping still places the float's source key on the given page.
        /// </summary>
        bool IsOriginalButtonOnPage(IButtonBoardMappingService buttonBoardMappingService, int pageNumber);
    }

    /// <summary>
    /// Interface for storing group button state
    /// </summary>
    public interface IGroupButtonStateCache
    {
        string Label { get; set; } 
        bool State { get; set; }
    }
}
