namespace C9ButtonBoard.Elements.Buttons.Cache
{
    using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
    using C9ButtonBoard.Contracts.Services.Mapping;
    using System.Diagnostics.Contracts;
    using MineTra.Contracts;
    using DrameNix.Contracts;
    using C9Logging.Contracts;

    /// <summary>
    /// base class for FloatCaches to enforce default behaviours
    /// </summary>
    public abstract class FloatCacheBase : IFloatCache
    {
        /// <summary>
        /// log service for exceptions
        /// </summary>
        protected ILogService _logService;

        /// <summary>
        /// hook for derived class to determine whether the button currently on the given page
        /// is the button that created the float
        /// </summary>
        public abstract bool IsOriginalButtonOnPage(IButtonBoardMappingService buttonBoardMappingService, int pageNumber);

        /// <summary>
        /// Constructor
        /// </summary>
        protected FloatCacheBase(ILogService logService)
        {
            // Contract.Requires is only checked when code contracts rewriting is enabled;
            // otherwise a null logger is stored without error.
            Contract.Requires(logService != null);

            _logService = logService;
            // -1 means no button has rendered this float yet.
            PrintIndex = -1;
        }

        /// <summary>
        /// index of last button to rendered print
        /// </summary>
        public int PrintIndex { get; set; }

        /// <summary>
        /// Set by derived classes.
        /// </summary>
        public AudioDeviceTarget Device { get; protected set; }
    }
}
