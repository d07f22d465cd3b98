namespace C9CloudHub.Wpf.VirtualCloudHub
{
    /// <summary>
    /// One button of an on-screen console page.
    /// </summary>
    public interface IVirtualCloudHubButton
    {
    }
}
