namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Member of a group, shown by name.
    /// </summary>
    public interface IGroupMember
    {
        string Name { get; }
    }
}
