// Stands in for Firm, which no part holds: the firm a gateway Location belongs to; nothing reads
// its members.
namespace MineTra.Contracts.Gateway.Models
{
    public class Firm
    {
    }
}
