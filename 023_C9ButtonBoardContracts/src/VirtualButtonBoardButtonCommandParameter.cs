namespace C9ButtonBoard.Contracts
{
    /// <summary>
    /// Used as the command parameter for VirtualButtonBoardButtonCommand
    /// </summary>
    public class VirtualButtonBoardButtonCommandParameter
    {
        /// <summary>
        /// Gets or sets the button.
        /// </summary>
        public IVirtualButtonBoardButton Button { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is key down].
        /// </summary>
        public bool IsKeyDown { get; set; }
    }
}
