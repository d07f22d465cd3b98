// Stands in for SessionBeepLocalEnum, which no part holds: the two texts of a session's BeepLocal
// ("on", "off"), which the warning tone service writes and compares by name.
namespace MineTra.Contracts.Gateway.Models
{
    public enum SessionBeepLocalEnum
    {
        on,
        off
    }
}
