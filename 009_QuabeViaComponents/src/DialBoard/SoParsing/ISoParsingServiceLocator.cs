// Stands in for ISoParsingServiceLocator, which no part holds: what SoParsingServiceLocator offers its
// callers.
namespace QuabeVia.Components.DialBoard.SoParsing
{
    using MineTra.Contracts;

    public interface ISoParsingServiceLocator
    {
        ISoParsingService GetService(CallType callType);
    }
}
