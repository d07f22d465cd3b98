// Stands in for ISoParsingServiceLocator, which no part holds: what SoParsingServiceLocator offers
// the main view model, one socket object parser per call type.
using MineTra.Contracts;
using QuabeVia.Components.DialBoard.SoParsing;

namespace DrameNix.Contracts.SoParsing
{
    public interface ISoParsingServiceLocator
    {
        ISoParsingService GetService(CallType callType);
    }
}
