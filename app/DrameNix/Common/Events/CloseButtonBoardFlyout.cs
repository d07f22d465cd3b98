/*
 * Three Prism events for flyouts: CloseFlyout carries a FlyoutLocation, OpenFlyout a FlyoutPayload
 * whose header and location are fixed at construction, and CloseButtonBoardFlyout a string.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class CloseFlyout : PubSubEvent<FlyoutLocation>
    {
    }

    public class FlyoutPayload 
    {
        public FlyoutPayload(string header, FlyoutLocation location)
        {
            this.Header = header;
            this.Location = location;
        }
        public string Header { get; private set; }
        public FlyoutLocation Location { get; private set; }
    }

    public class OpenFlyout : PubSubEvent<FlyoutPayload>
    {
    }

    public class CloseButtonBoardFlyout : PubSubEvent<string> { }
}
