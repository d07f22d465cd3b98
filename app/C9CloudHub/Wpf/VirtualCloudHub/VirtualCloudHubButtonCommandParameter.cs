// Written from its callers (the press and release behaviour, the on-screen console's page and
// view model): the parameter of an on-screen CloudHub button's command.
namespace C9CloudHub.Wpf.VirtualCloudHub
{
    /// <summary>
    /// Tells a button command whether the button went down or came up.
    /// </summary>
    public class VirtualCloudHubButtonCommandParameter
    {
        public bool IsKeyDown { get; set; }
    }
}
