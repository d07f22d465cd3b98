// Stands in for the API entry that RemoteControllerManager hands RemoteControllerFactory: the
// API's name and its web socket URL.
namespace C9RemoteContracts
{
    public class ControllerInfo
    {
        public ControllerInfo(string name, string url)
        {
            Name = name;
            Url = url;
        }

        public string Name { get; }

        public string Url { get; }
    }
}
