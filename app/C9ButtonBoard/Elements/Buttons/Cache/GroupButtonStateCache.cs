namespace C9ButtonBoard.Elements.Buttons.Cache
{
    using C9ButtonBoard.Contracts.Elements.Buttons.Cache;

    /// <summary>
    /// Used to cache the latest state of a group button. In DORBEDEX global frame work, state values are handling inside group C9Ref@#
    /// </summary>
    public class GroupButtonStateCache : IGroupButtonStateCache
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="label">Text for button</param>
        /// <param name="state">state value of group</param>
        public GroupButtonStateCache(string label, bool state)
        {
            // Holds the latest label and state so the button can be redrawn without querying the
            // group again.
            Label = label;
            State = state;
        }

        /// <summary>
        /// Base Label
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// group state
        /// </summary>
        public bool State { get; set; }
    }
}
