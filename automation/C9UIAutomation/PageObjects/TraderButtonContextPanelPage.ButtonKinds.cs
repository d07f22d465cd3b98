/*
 * Declares eleven page classes that derive from TraderButtonContextPanelPage and add no members,
 * so all their behaviour comes from that base. Each pairs the base with its own interface, and
 * that interface is all that sets one class apart in type. Every constructor forwards the caller's
 * IWindowElement unchanged to the base constructor.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    
    public class GroupTraderButtonContextPanelPage : TraderButtonContextPanelPage, IGroupTraderButtonContextPanelPage
    {
        /// <summary>
        /// The window element goes straight to the base; this class does no checking of its own, so
        /// null handling is whatever the base does.
        /// </summary>
        public GroupTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }

    public class HootTraderButtonContextPanelPage : TraderButtonContextPanelPage, IHootTraderButtonContextPanelPage
    {
        public HootTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }

    public class IntercomTraderButtonContextPanelPage : TraderButtonContextPanelPage, IIntercomTraderButtonContextPanelPage
    {
        public IntercomTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }

    /// <summary>
    /// Despite the Hoot in its name, this class derives from TraderButtonContextPanelPage, not
    /// HootTraderButtonContextPanelPage, so it cannot be assigned to a
    /// HootTraderButtonContextPanelPage reference.
    /// </summary>
    public class NonMulticastHootTraderButtonContextPanelPage : TraderButtonContextPanelPage, INonMulticastHootTraderButtonContextPanelPage
    {
        public NonMulticastHootTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }

    public class PbxLineAppearanceTraderButtonContextPanelPage : TraderButtonContextPanelPage, IPbxLineAppearanceTraderButtonContextPanelPage
    {
        public PbxLineAppearanceTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }

    public class PbxSpeedDialTraderButtonContextPanelPage : TraderButtonContextPanelPage, IPbxSpeedDialTraderButtonContextPanelPage
    {
        public PbxSpeedDialTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }

    public class RingDownTraderButtonContextPanelPage : TraderButtonContextPanelPage, IRingDownTraderButtonContextPanelPage
    {
        public RingDownTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }

    public class ShoutDownTraderButtonContextPanelPage : TraderButtonContextPanelPage, IShoutDownTraderButtonContextPanelPage
    {
        public ShoutDownTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }

    public class ShoutListenTraderButtonContextPanelPage : TraderButtonContextPanelPage, IShoutListenTraderButtonContextPanelPage
    {
        public ShoutListenTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }

    /// <summary>
    /// Likewise this class is a sibling of IntercomTraderButtonContextPanelPage under the same
    /// base, not a subclass of it.
    /// </summary>
    public class SipDynamicIntercomTraderButtonContextPanelPage : TraderButtonContextPanelPage, ISipDynamicIntercomTraderButtonContextPanelPage
    {
        public SipDynamicIntercomTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }

    /// <summary>
    /// A new button kind follows this same pattern: derive from the base, implement its own
    /// interface, and forward the window element.
    /// </summary>
    public class TvAudioTraderButtonContextPanelPage : TraderButtonContextPanelPage, ITvAudioTraderButtonContextPanelPage
    {
        public TvAudioTraderButtonContextPanelPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }
    }
}
