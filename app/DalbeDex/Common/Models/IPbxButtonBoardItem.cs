// Stands in for IPbxButtonBoardItem and IPbxButtonBoardPreferredExtension, which no part holds: a
// PBX contact or extension as the button board maps and labels it (ContactInfo and Extension
// implement them), and the contact's preferred outbound extension.
namespace DalbeDex.Common.Models
{
    public interface IPbxButtonBoardItem
    {
        string Key { get; }

        string Name { get; }
    }

    public interface IPbxButtonBoardPreferredExtension
    {
        string DefaultOutboundExtension { get; }
    }
}
