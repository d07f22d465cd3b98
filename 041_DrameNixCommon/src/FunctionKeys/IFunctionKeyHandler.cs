namespace DrameNix.Common.FunctionKeys
{
    /// <summary>
    /// A function assignable to one of the three keys.
    /// </summary>
    public interface IFunctionKeyHandler
    {
        /// <summary>
        /// The function key being mapped
        /// </summary>
        MappedFunctionKey MappedFunction { get; }

        string Label { get; }

        string Description { get; }

        string Category { get; }

        /// <summary>
        /// pressed is key direction; fromCloudHub marks the source.
        /// </summary>
        void PressButton(bool pressed, bool fromCloudHub);

        /// <summary>
        /// When assigning a function to the left to right buttons
        /// We need to maintain their state in line with their asign button
        /// </summary>
        FunctionState State { get; set; }
    }
}
