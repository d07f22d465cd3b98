namespace DrameNix.Common.Components.Pagination
{
    /// <summary>
    /// A flags enum, so Both equals 0x03. Test members with HasFlag or a bitwise AND, not equality.
    /// </summary>
    public enum DropMethods
    {
        None = 0x00,
        Shift = 0x01,
        Swap = 0x02,
        Both = Shift | Swap
    }

    /// <summary>
    /// The drop method selected by the user during the drag operation
    /// </summary>
    public enum SelectedDropMethod
    {
        None,
        Shift,
        Swap
    }
}
