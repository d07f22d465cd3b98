/*
 * A view of the on-screen console that exposes its view model.
 */
namespace C9CloudHub.Wpf.VirtualCloudHub
{
    public interface IVirtualCloudHubView
    {
        IVirtualCloudHubViewModel ViewModel { get; }
    }
}
